/*
 * Stores AtividadeLancamentoLocalizacao rows through one repository. Its query by
 * AtividadeLancamento id returns a single DTO rather than a list, which shapes the delete path.
 * DeleteByAtividadeLancamento reads that one DTO and removes it by Id, and treats a null result as
 * nothing to delete. Populate replaces the whole table with a given list.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class AtividadeLancamentoLocalizacaoService : IAtividadeLancamentoLocalizacaoService
    {
        private readonly IAtividadeLancamentoLocalizacaoRepository _atividadeLancamentoLocalizacaoRepository;

        public AtividadeLancamentoLocalizacaoService(
            IAtividadeLancamentoLocalizacaoRepository atividadeLancamentoLocalizacaoRepository
        )
        {
            _atividadeLancamentoLocalizacaoRepository = atividadeLancamentoLocalizacaoRepository;
        }

        public Task InsertAsync(AtividadeLancamentoLocalizacao model)
        {
            return _atividadeLancamentoLocalizacaoRepository.InsertAsync(model);
        }

        public Task UpdateAsync(AtividadeLancamentoLocalizacao model)
        {
            return _atividadeLancamentoLocalizacaoRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(AtividadeLancamentoLocalizacao model)
        {
            return _atividadeLancamentoLocalizacaoRepository.UpsertAsync(model);
        }

        public Task<AtividadeLancamentoLocalizacao> GetByIdAsync(string id)
        {
            return _atividadeLancamentoLocalizacaoRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(AtividadeLancamentoLocalizacao model)
        {
            return _atividadeLancamentoLocalizacaoRepository.DeleteAsync(model);
        }

        public Task DeleteOldAsync(IEnumerable<AtividadeLancamentoLocalizacao> localList, IEnumerable<AtividadeLancamentoLocalizacao> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Empties the table and then inserts the list, so only the given rows remain. A failing
        /// insert leaves the earlier delete already applied.
        /// </summary>
        public async Task Populate(IEnumerable<AtividadeLancamentoLocalizacao> list)
        {
            await _atividadeLancamentoLocalizacaoRepository.DeleteAllAsync();
            await _atividadeLancamentoLocalizacaoRepository.InsertAllAsync(list);
        }

        /// <summary>
        /// Yields a single DTO for the id, not a collection. DeleteByAtividadeLancamento handles a
        /// null result from this query.
        /// </summary>
        public Task<AtividadeLancamentoLocalizacaoDTO> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento)
        {
            return _atividadeLancamentoLocalizacaoRepository.GetFullByAtividadeLancamentoAsync(idAtividadeLancamento);
        }

        public async Task DeleteByAtividadeLancamento(string idAtividadeLancamento)
        {
            var result = await _atividadeLancamentoLocalizacaoRepository.GetFullByAtividadeLancamentoAsync(idAtividadeLancamento);
            // With no matching row, the method returns without another repository call. Without
            // this check, reading result.Id would throw a NullReferenceException.
            if (result == null)
                return;

            // At most one row is removed per call, since the query yields one DTO.
            await _atividadeLancamentoLocalizacaoRepository.DeleteAsync(result.Id);
        }
    }
}
