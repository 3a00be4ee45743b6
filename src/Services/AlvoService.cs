/*
 * Routes single-row reads and writes to IRepositoryAlvo and the paged download to IApiService. The
 * service holds only those two dependencies. A refresh is two steps: GetListFromApi fetches the
 * targets, then Populate replaces the local table with them. Nothing here runs those steps for the
 * caller.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    /// <summary>
    /// Targets, cached locally and refreshed from the "alvos" API route.
    /// </summary>
    public class AlvoService : IAlvoService
    {
        private readonly IRepositoryAlvo _repositoryAlvo;
        private readonly IApiService _apiService;

        public AlvoService(IRepositoryAlvo repositoryAlvo, IApiService apiService)
        {
            _repositoryAlvo = repositoryAlvo;
            _apiService = apiService;
        }

        public Task InsertAsync(Alvo model)
        {
            return _repositoryAlvo.InsertAsync(model);
        }

        public Task UpdateAsync(Alvo model)
        {
            return _repositoryAlvo.UpdateAsync(model);
        }

        public Task UpsertAsync(Alvo model)
        {
            return _repositoryAlvo.UpsertAsync(model);
        }

        public Task<Alvo> GetByIdAsync(int id)
        {
            return _repositoryAlvo.GetByIdAsync(id);
        }

        public Task DeleteAsync(Alvo model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<Alvo> localList, IEnumerable<Alvo> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clears the stored targets and inserts the given list, so rows left out of the list are
        /// not kept.
        /// </summary>
        public async Task Populate(IEnumerable<Alvo> list)
        {
            // The clear must finish before the insert, or it would remove the new rows too. An
            // empty list leaves no targets stored.
            await _repositoryAlvo.DeleteAllAsync();
            await _repositoryAlvo.InsertAllAsync(list);
        }

        public Task<IEnumerable<Alvo>> GetAllAsync()
        {
            return _repositoryAlvo.GetAllAsync();
        }

        public Task<IEnumerable<Alvo>> GetListFromApi(int? top = null, int? page = null)
        {
            // top and page pass through unchanged. The result is only returned, not saved, until
            // it is given to Populate.
            return _apiService.GetListFromApi<Alvo>("alvos", top, page);
        }
    }
}
