/*
 * Sends single-row reads and writes to IAtividadeGrupoFuncionarioRepository and list downloads to
 * IApiService. Populate swaps the whole local table for a downloaded list. The two query methods
 * return DTO rows from the repository: one selects by a group's string id, the other by a worker
 * id. The service keeps nothing between calls besides its two injected dependencies, so every
 * result reflects the table as it is at that moment.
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
    /// <summary>
    /// Workers linked to each activity group, cached locally and refreshed from the
    /// "atividades/grupos/funcionarios" API route. AtividadeGrupoService reads the group's workers
    /// through it.
    /// </summary>
    public class AtividadeGrupoFuncionarioService : IAtividadeGrupoFuncionarioService
    {
        private readonly IAtividadeGrupoFuncionarioRepository _atividadeGrupoFuncionarioRepository;
        private readonly IApiService _apiService;

        public AtividadeGrupoFuncionarioService(
            IAtividadeGrupoFuncionarioRepository atividadeGrupoFuncionarioRepository,
            IApiService apiService
        )
        {
            _atividadeGrupoFuncionarioRepository = atividadeGrupoFuncionarioRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(AtividadeGrupoFuncionario model)
        {
            return _atividadeGrupoFuncionarioRepository.InsertAsync(model);
        }

        public Task UpdateAsync(AtividadeGrupoFuncionario model)
        {
            return _atividadeGrupoFuncionarioRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(AtividadeGrupoFuncionario model)
        {
            return _atividadeGrupoFuncionarioRepository.UpsertAsync(model);
        }

        public Task<AtividadeGrupoFuncionario> GetByIdAsync(string id)
        {
            // String key, as for the activity-worker links.
            return _atividadeGrupoFuncionarioRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(AtividadeGrupoFuncionario model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<AtividadeGrupoFuncionario> localList, IEnumerable<AtividadeGrupoFuncionario> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clears the stored links and inserts the given list, so links left out of the list are
        /// not kept.
        /// </summary>
        public async Task Populate(IEnumerable<AtividadeGrupoFuncionario> list)
        {
            // The insert waits for the clear, so the newly inserted links are never removed with
            // the old ones. An empty list leaves no group links.
            await _atividadeGrupoFuncionarioRepository.DeleteAllAsync();
            await _atividadeGrupoFuncionarioRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<AtividadeGrupoFuncionario>> GetAllAsync()
        {
            return _atividadeGrupoFuncionarioRepository.GetAllAsync();
        }

        public Task<IEnumerable<AtividadeGrupoFuncionarioDTO>> GetAllByAtividadeGrupoAsync(string idAtividadeGrupo)
        {
            // The group id is a string and goes to the repository unchanged. The DTO rows are
            // built there.
            return _atividadeGrupoFuncionarioRepository.GetAllByAtividadeGrupoAsync(idAtividadeGrupo);
        }

        public Task<IEnumerable<AtividadeGrupoFuncionarioDTO>> GetAllByIdFuncionarioAsync(int serviceAuthUserId)
        {
            // The argument goes unchanged to the repository's query by worker. Whatever id the
            // caller passes is matched as the worker id.
            return _atividadeGrupoFuncionarioRepository.GetAllByIdFuncionarioAsync(serviceAuthUserId);
        }

        public Task<IEnumerable<AtividadeGrupoFuncionario>> GetListFromApi(int? top = null, int? page = null)
        {
            // top and page go to the API client unchanged, nulls included. The result is not saved
            // here.
            return _apiService.GetListFromApi<AtividadeGrupoFuncionario>("atividades/grupos/funcionarios", top, page);
        }
    }
}
