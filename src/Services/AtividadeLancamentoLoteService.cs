/*
 * Stores AtividadeLancamentoLote rows through the injected repository and exposes them as DTOs
 * grouped by AtividadeLancamento id. DeleteByAtividadeLancamento fetches the rows for one id and
 * deletes each one by its Id. Populate replaces the entire table with a supplied list. Every
 * repository call is forwarded without changing its arguments.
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
    public class AtividadeLancamentoLoteService : IAtividadeLancamentoLoteService
    {
        private readonly IAtividadeLancamentoLoteRepository _atividadeLancamentoLoteRepository;
        private readonly ILoteService _loteService;

        public AtividadeLancamentoLoteService(
            IAtividadeLancamentoLoteRepository atividadeLancamentoLoteRepository,
            ILoteService loteService
        )
        {
            _atividadeLancamentoLoteRepository = atividadeLancamentoLoteRepository;
            _loteService = loteService;
        }

        public Task InsertAsync(AtividadeLancamentoLote model)
        {
            return _atividadeLancamentoLoteRepository.InsertAsync(model);
        }

        public Task UpdateAsync(AtividadeLancamentoLote model)
        {
            return _atividadeLancamentoLoteRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(AtividadeLancamentoLote model)
        {
            return _atividadeLancamentoLoteRepository.UpsertAsync(model);
        }

        public Task<AtividadeLancamentoLote> GetByIdAsync(string id)
        {
            return _atividadeLancamentoLoteRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(AtividadeLancamentoLote model)
        {
            return _atividadeLancamentoLoteRepository.DeleteAsync(model);
        }

        public Task DeleteOldAsync(IEnumerable<AtividadeLancamentoLote> localList, IEnumerable<AtividadeLancamentoLote> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Delete first, then insert, so the table matches the list exactly. If the insert throws,
        /// the delete has already run.
        /// </summary>
        public async Task Populate(IEnumerable<AtividadeLancamentoLote> list)
        {
            await _atividadeLancamentoLoteRepository.DeleteAllAsync();
            await _atividadeLancamentoLoteRepository.InsertAllAsync(list);
        }

        /// <summary>
        /// Awaits the repository task and returns its result: the list of DTOs for the given id.
        /// </summary>
        public async Task<IEnumerable<AtividadeLancamentoLoteDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento)
        {
            return await _atividadeLancamentoLoteRepository.GetFullByAtividadeLancamentoAsync(idAtividadeLancamento);
        }

        public async Task DeleteByAtividadeLancamento(string idAtividadeLancamento)
        {
            // The task is started here and its .Result is read twice below. The first read blocks
            // until the query finishes, and the second read returns the same completed value.
            var result = _atividadeLancamentoLoteRepository.GetFullByAtividadeLancamentoAsync(idAtividadeLancamento);
            // An empty result skips the loop, so no delete is issued.
            if (result.Result.Any())
            {
                foreach (var e in result.Result)
                {
                    // Each row is removed by Id, and each await finishes before the next delete
                    // starts. For example, two lots under one id give two delete calls, one after
                    // the other.
                    await _atividadeLancamentoLoteRepository.DeleteAsync(e.Id);
                }
            }
        }
    }
}
