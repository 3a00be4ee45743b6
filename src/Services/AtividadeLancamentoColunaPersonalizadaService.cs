/*
 * Stores AtividadeLancamentoColunasPersonalizadas rows through one repository. It offers
 * single-row writes, a bulk table replacement, and a DTO query keyed by an AtividadeLancamento id
 * together with an int idAtividade. DeleteByAtividadeLancamento builds on that same query: it
 * fetches the matching DTOs and removes them one at a time by their Id. The read and the deletes
 * therefore always use the same key pair.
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
    public class AtividadeLancamentoColunaPersonalizadaService : IAtividadeLancamentoColunaPersonalizadaService
    {
        private readonly IAtividadeLancamentoColunasPersonalizadasRepository _atividadeLancamentoColunasPersonalizadasRepository;

        public AtividadeLancamentoColunaPersonalizadaService(
            IAtividadeLancamentoColunasPersonalizadasRepository atividadeLancamentoColunasPersonalizadasRepository
        )
        {
            _atividadeLancamentoColunasPersonalizadasRepository = atividadeLancamentoColunasPersonalizadasRepository;
        }

        public Task InsertAsync(AtividadeLancamentoColunasPersonalizadas model)
        {
            return _atividadeLancamentoColunasPersonalizadasRepository.InsertAsync(model);
        }

        public Task UpdateAsync(AtividadeLancamentoColunasPersonalizadas model)
        {
            return _atividadeLancamentoColunasPersonalizadasRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(AtividadeLancamentoColunasPersonalizadas model)
        {
            return _atividadeLancamentoColunasPersonalizadasRepository.UpsertAsync(model);
        }

        public Task<AtividadeLancamentoColunasPersonalizadas> GetByIdAsync(string id)
        {
            return _atividadeLancamentoColunasPersonalizadasRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(AtividadeLancamentoColunasPersonalizadas model)
        {
            return _atividadeLancamentoColunasPersonalizadasRepository.DeleteAsync(model);
        }

        public Task DeleteOldAsync(IEnumerable<AtividadeLancamentoColunasPersonalizadas> localList, IEnumerable<AtividadeLancamentoColunasPersonalizadas> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deleting before inserting leaves the table equal to the given list. Because the two
        /// calls are separate, a failing insert surfaces after the table has already been emptied.
        /// </summary>
        public async Task Populate(IEnumerable<AtividadeLancamentoColunasPersonalizadas> list)
        {
            await _atividadeLancamentoColunasPersonalizadasRepository.DeleteAllAsync();
            await _atividadeLancamentoColunasPersonalizadasRepository.InsertAllAsync(list);
        }

        /// <summary>
        /// Both keys are forwarded together. The DTOs returned here carry the Id that
        /// DeleteByAtividadeLancamento uses for each removal.
        /// </summary>
        public Task<IEnumerable<AtividadeLancamentoColunasPersonalizadasDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento, int idAtividade)
        {
            return _atividadeLancamentoColunasPersonalizadasRepository.GetFullByAtividadeLancamentoAsync(idAtividadeLancamento, idAtividade);
        }

        /// <summary>
        /// Awaits the lookup, then deletes the matching rows in order. Each delete is awaited
        /// before the next one starts. An empty result causes no repository write at all. If one
        /// delete throws, the rows before it are already gone and the rows after it remain.
        /// </summary>
        public async Task DeleteByAtividadeLancamento(string idAtividadeLancamento, int idAtividade)
        {
            var result = await _atividadeLancamentoColunasPersonalizadasRepository.GetFullByAtividadeLancamentoAsync(idAtividadeLancamento, idAtividade);
            if(result.Any())
            {
                foreach(var e in result)
                {
                    // Deletes by the DTO's Id through the id-based DeleteAsync, not by passing an
                    // entity.
                    await _atividadeLancamentoColunasPersonalizadasRepository.DeleteAsync(e.Id);
                }
            }
        }
    }
}
