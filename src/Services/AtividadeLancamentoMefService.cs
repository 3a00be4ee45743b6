/*
 * Stores AtividadeLancamentoMef rows through a single repository. It supports single-row writes, a
 * bulk replacement, and a DTO query by AtividadeLancamento id. DeleteByAtividadeLancamento runs
 * that query and then removes every returned row by its Id. The read and the deletes all go to the
 * same repository, which is the class's only state.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class AtividadeLancamentoMefService : IAtividadeLancamentoMefService
    {
        private readonly IAtividadeLancamentoMefRepository _atividadeLancamentoMefRepository;

        public AtividadeLancamentoMefService(
            IAtividadeLancamentoMefRepository atividadeLancamentoMefRepository
        )
        {
            _atividadeLancamentoMefRepository = atividadeLancamentoMefRepository;
        }

        public Task InsertAsync(AtividadeLancamentoMef model)
        {
            return _atividadeLancamentoMefRepository.InsertAsync(model);
        }

        public Task UpdateAsync(AtividadeLancamentoMef model)
        {
            return _atividadeLancamentoMefRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(AtividadeLancamentoMef model)
        {
            return _atividadeLancamentoMefRepository.UpsertAsync(model);
        }

        public Task<AtividadeLancamentoMef> GetByIdAsync(string id)
        {
            return _atividadeLancamentoMefRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(AtividadeLancamentoMef model)
        {
            return _atividadeLancamentoMefRepository.DeleteAsync(model);
        }

        public Task DeleteOldAsync(IEnumerable<AtividadeLancamentoMef> localList, IEnumerable<AtividadeLancamentoMef> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clears the table and then inserts the list, leaving exactly the given rows. An insert
        /// failure comes after the delete has already completed.
        /// </summary>
        public async Task Populate(IEnumerable<AtividadeLancamentoMef> list)
        {
            await _atividadeLancamentoMefRepository.DeleteAllAsync();
            await _atividadeLancamentoMefRepository.InsertAllAsync(list);
        }

        /// <summary>
        /// Forwards the id and returns the repository's DTO list as is.
        /// </summary>
        public Task<IEnumerable<AtividadeLancamentoMefDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento)
        {
            return _atividadeLancamentoMefRepository.GetFullByAtividadeLancamentoAsync(idAtividadeLancamento);
        }

        public async Task DeleteByAtividadeLancamento(string idAtividadeLancamento)
        {
            // Reading .Result below waits for the lookup to finish, so the Any check and the loop
            // both see the same completed value.
            var result = _atividadeLancamentoMefRepository.GetFullByAtividadeLancamentoAsync(idAtividadeLancamento);
            // With no rows for the id, nothing is deleted and the method completes at once.
            if (result.Result.Any())
            {
                foreach (var e in result.Result)
                {
                    // Deletes run sequentially by Id. An exception partway leaves the earlier rows
                    // removed and the later rows still stored.
                    await _atividadeLancamentoMefRepository.DeleteAsync(e.Id);
                }
            }
        }
    }
}
