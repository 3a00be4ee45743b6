/*
 * Keeps AtividadeGrupoMef records in a local store and fetches them from the remote API. Reads and
 * single-row writes go straight to the injected repository, and the list download goes through
 * IApiService. A list from GetListFromApi can be handed to Populate, which swaps the whole local
 * table for it. The two dependencies are set once in the constructor and are the class's only
 * state.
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
    public class AtividadeGrupoMefService : IAtividadeGrupoMefService
    {
        private readonly IAtividadeGrupoMefRepository _atividadeGrupoMefRepository;
        private readonly IApiService _apiService;

        public AtividadeGrupoMefService(
            IAtividadeGrupoMefRepository atividadeGrupoMefRepository,
            IApiService apiService
        )
        {
            _atividadeGrupoMefRepository = atividadeGrupoMefRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(AtividadeGrupoMef model)
        {
            return _atividadeGrupoMefRepository.InsertAsync(model);
        }

        public Task UpdateAsync(AtividadeGrupoMef model)
        {
            return _atividadeGrupoMefRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(AtividadeGrupoMef model)
        {
            return _atividadeGrupoMefRepository.UpsertAsync(model);
        }

        public Task<AtividadeGrupoMef> GetByIdAsync(string id)
        {
            return _atividadeGrupoMefRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(AtividadeGrupoMef model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<AtividadeGrupoMef> localList, IEnumerable<AtividadeGrupoMef> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deletes everything first and then inserts the given list, so the table ends up holding
        /// exactly that list. In the reverse order the new rows would be wiped. The two calls are
        /// not wrapped together, so if the insert throws, the delete has already completed.
        /// </summary>
        public async Task Populate(IEnumerable<AtividadeGrupoMef> list)
        {
            await _atividadeGrupoMefRepository.DeleteAllAsync();
            await _atividadeGrupoMefRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<AtividadeGrupoMef>> GetAllAsync()
        {
            return _atividadeGrupoMefRepository.GetAllAsync();
        }

        /// <summary>
        /// Returns DTOs filtered to one group id, unlike GetAllAsync, which returns entity rows for
        /// every group.
        /// </summary>
        public Task<IEnumerable<AtividadeGrupoMefDTO>> GetAllByAtividadeGrupoAsync(string idAtividadeGrupo)
        {
            return _atividadeGrupoMefRepository.GetAllByAtividadeGrupoAsync(idAtividadeGrupo);
        }

        /// <summary>
        /// top and page default to null and are forwarded unchanged, so the API service handles the
        /// case where no paging is given. The string is the resource path the list is requested
        /// from.
        /// </summary>
        public Task<IEnumerable<AtividadeGrupoMef>> GetListFromApi(int? top = default, int? page = default)
        {
            return _apiService.GetListFromApi<AtividadeGrupoMef>("atividades/grupos/mefs", top, page);
        }

    }
}
