/*
 * Stores AtividadeLancamentoFuncionario rows through one repository and queries them as DTOs by
 * AtividadeLancamento id. DeleteByAtividadeLancamento reuses that query to find every row under
 * one id and removes each row by its Id. Populate empties the table and refills it from a list.
 * The repository, set in the constructor, is the only state.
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
    public class AtividadeLancamentoFuncionarioService : IAtividadeLancamentoFuncionarioService
    {
        private readonly IAtividadeLancamentoFuncionarioRepository _atividadeLancamentoFuncionarioRepository;

        public AtividadeLancamentoFuncionarioService(
            IAtividadeLancamentoFuncionarioRepository atividadeLancamentoFuncionarioRepository
        )
        {
            _atividadeLancamentoFuncionarioRepository = atividadeLancamentoFuncionarioRepository;
        }

        public Task InsertAsync(AtividadeLancamentoFuncionario model)
        {
            return _atividadeLancamentoFuncionarioRepository.InsertAsync(model);
        }

        public Task UpdateAsync(AtividadeLancamentoFuncionario model)
        {
            return _atividadeLancamentoFuncionarioRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(AtividadeLancamentoFuncionario model)
        {
            return _atividadeLancamentoFuncionarioRepository.UpsertAsync(model);
        }

        public Task<AtividadeLancamentoFuncionario> GetByIdAsync(string id)
        {
            return _atividadeLancamentoFuncionarioRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(AtividadeLancamentoFuncionario model)
        {
            return _atividadeLancamentoFuncionarioRepository.DeleteAsync(model);
        }

        public Task DeleteOldAsync(IEnumerable<AtividadeLancamentoFuncionario> localList, IEnumerable<AtividadeLancamentoFuncionario> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The order matters: delete all, then insert, so the table ends up holding only the given
        /// list. An exception from the insert comes after the delete has already finished.
        /// </summary>
        public async Task Populate(IEnumerable<AtividadeLancamentoFuncionario> list)
        {
            await _atividadeLancamentoFuncionarioRepository.DeleteAllAsync();
            await _atividadeLancamentoFuncionarioRepository.InsertAllAsync(list);
        }

        /// <summary>
        /// Returns all DTO rows linked to the given AtividadeLancamento id. The delete method below
        /// relies on each DTO's Id.
        /// </summary>
        public Task<IEnumerable<AtividadeLancamentoFuncionarioDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento)
        {
            return _atividadeLancamentoFuncionarioRepository.GetFullByAtividadeLancamentoAsync(idAtividadeLancamento);
        }

        /// <summary>
        /// Removes every row the lookup returns for this id, one row at a time. For example, three
        /// matching rows lead to three awaited DeleteAsync calls, in the order the lookup yields
        /// them. If an exception occurs partway, the earlier rows stay deleted.
        /// </summary>
        public async Task DeleteByAtividadeLancamento(string idAtividadeLancamento)
        {
            // The lookup result is awaited before the rows are deleted.
            var result = await _atividadeLancamentoFuncionarioRepository.GetFullByAtividadeLancamentoAsync(idAtividadeLancamento);
            // Any() guards the loop, so an empty result ends the method with no repository write.
            if (result.Any())
            {
                foreach (var e in result)
                {
                    // The await inside the loop keeps the deletes strictly one after another.
                    await _atividadeLancamentoFuncionarioRepository.DeleteAsync(e.Id);
                }
            }
        }
    }
}
