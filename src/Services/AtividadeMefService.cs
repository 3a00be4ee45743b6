/*
 * Handles AtividadeMef records by passing reads and writes straight to a repository and by
 * fetching lists from a remote endpoint through a generic API service. Populate combines two
 * repository calls to swap the stored contents for a new list. The service keeps no state of its
 * own beyond the two injected dependencies.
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
    public class AtividadeMefService : IAtividadeMefService
    {
        private readonly IAtividadeMefRepository _atividadeMefRepository;
        private readonly IApiService _apiService;

        /// <summary>
        /// Dependencies are stored without null checks, so a missing one shows up only when a
        /// method first uses it.
        /// </summary>
        public AtividadeMefService(IAtividadeMefRepository atividadeMefRepository, IApiService apiService)
        {
            _atividadeMefRepository = atividadeMefRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(AtividadeMef model)
        {
            return _atividadeMefRepository.InsertAsync(model);
        }

        public Task UpdateAsync(AtividadeMef model)
        {
            return _atividadeMefRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(AtividadeMef model)
        {
            return _atividadeMefRepository.UpsertAsync(model);
        }

        public Task<AtividadeMef> GetByIdAsync(string id)
        {
            return _atividadeMefRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(AtividadeMef model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<AtividadeMef> localList, IEnumerable<AtividadeMef> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The delete finishes before the insert starts, so the store ends up holding the given
        /// list rather than a merge with older rows; an empty list leaves it empty.
        /// </summary>
        public async Task Populate(IEnumerable<AtividadeMef> list)
        {
            await _atividadeMefRepository.DeleteAllAsync();
            await _atividadeMefRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<AtividadeMef>> GetAllAsync()
        {
            return _atividadeMefRepository.GetAllAsync();
        }

        /// <summary>
        /// Unlike GetAllAsync, this returns DTOs, and the repository does the filtering by activity
        /// id.
        /// </summary>
        public Task<IEnumerable<AtividadeMefDTO>> GetAllByAtividadeAsync(int idAtividade)
        {
            return _atividadeMefRepository.GetAllByAtividadeAsync(idAtividade);
        }

        /// <summary>
        /// The top and page values go through unchanged, so null leaves paging up to the API
        /// service.
        /// </summary>
        public Task<IEnumerable<AtividadeMef>> GetListFromApi(int? top = null, int? page = null)
        {
            return _apiService.GetListFromApi<AtividadeMef>("atividades/mefs", top, page);
        }
    }
}
