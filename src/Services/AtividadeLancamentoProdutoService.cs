/*
 * Stores AtividadeLancamentoProduto rows through one repository and reads them back as DTOs by
 * AtividadeLancamento id. DeleteByAtividadeLancamento uses that same lookup to remove every row
 * linked to an id, one row at a time. Populate replaces the table with a given list by deleting
 * everything and then inserting. The single repository field, set in the constructor, holds all
 * state.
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
    public class AtividadeLancamentoProdutoService : IAtividadeLancamentoProdutoService
    {
        private readonly IAtividadeLancamentoProdutoRepository _atividadeLancamentoProdutoRepository;

        public AtividadeLancamentoProdutoService(
            IAtividadeLancamentoProdutoRepository atividadeLancamentoProdutoRepository
        )
        {
            _atividadeLancamentoProdutoRepository = atividadeLancamentoProdutoRepository;
        }

        public Task InsertAsync(AtividadeLancamentoProduto model)
        {
            return _atividadeLancamentoProdutoRepository.InsertAsync(model);
        }

        public Task UpdateAsync(AtividadeLancamentoProduto model)
        {
            return _atividadeLancamentoProdutoRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(AtividadeLancamentoProduto model)
        {
            return _atividadeLancamentoProdutoRepository.UpsertAsync(model);
        }

        public Task<AtividadeLancamentoProduto> GetByIdAsync(string id)
        {
            return _atividadeLancamentoProdutoRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(AtividadeLancamentoProduto model)
        {
            return _atividadeLancamentoProdutoRepository.DeleteAsync(model);
        }

        public Task DeleteOldAsync(IEnumerable<AtividadeLancamentoProduto> localList, IEnumerable<AtividadeLancamentoProduto> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The delete comes before the insert, so the table ends with only the given rows. Because
        /// the two calls are separate awaits, a throwing insert surfaces after the table has been
        /// emptied.
        /// </summary>
        public async Task Populate(IEnumerable<AtividadeLancamentoProduto> list)
        {
            await _atividadeLancamentoProdutoRepository.DeleteAllAsync();
            await _atividadeLancamentoProdutoRepository.InsertAllAsync(list);
        }

        /// <summary>
        /// Returns the DTO list for the given id; DeleteByAtividadeLancamento reads each entry's
        /// Id.
        /// </summary>
        public Task<IEnumerable<AtividadeLancamentoProdutoDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento)
        {
            return _atividadeLancamentoProdutoRepository.GetFullByAtividadeLancamentoAsync(idAtividadeLancamento);
        }

        public async Task DeleteByAtividadeLancamento(string idAtividadeLancamento)
        {
            // The lookup task is read through .Result twice below. The first read waits for the
            // query to complete, and the second returns the stored value.
            var result = _atividadeLancamentoProdutoRepository.GetFullByAtividadeLancamentoAsync(idAtividadeLancamento);
            // An empty result skips the loop entirely, so no repository write happens.
            if (result.Result.Any())
            {
                foreach (var e in result.Result)
                {
                    // Removes rows by Id in lookup order, awaiting each delete. For example, four
                    // products under one id give four sequential delete calls.
                    await _atividadeLancamentoProdutoRepository.DeleteAsync(e.Id);
                }
            }
        }
    }
}
