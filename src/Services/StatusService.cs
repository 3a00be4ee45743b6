/*
 * Holds status records locally and refreshes them from the server. The repository handles
 * single-record writes, id lookups and full reads, GetListFromApi pulls pages from the status
 * route, and Populate replaces the stored set. The repository and API service are injected once
 * and are the class's only state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Services
{
    public class StatusService : IStatusService
    {
        private readonly IStatusRepository _statusRepository;
        private readonly IApiService _apiService;

        public StatusService(IStatusRepository statusRepository, IApiService apiService)
        {
            _statusRepository = statusRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(Status model)
        {
            return _statusRepository.InsertAsync(model);
        }

        public Task UpdateAsync(Status model)
        {
            return _statusRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(Status model)
        {
            return _statusRepository.UpsertAsync(model);
        }

        public Task<Status> GetByIdAsync(int id)
        {
            return _statusRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(Status model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<Status> localList, IEnumerable<Status> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clears, then inserts, each step awaited, so the delete has finished before the incoming
        /// rows are written.
        /// </summary>
        public async Task Populate(IEnumerable<Status> list)
        {
            await _statusRepository.DeleteAllAsync();
            await _statusRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<Status>> GetAllAsync()
        {
            return _statusRepository.GetAllAsync();
        }

        /// <summary>
        /// The route is fixed to status; top and page are passed on unchanged, null included.
        /// </summary>
        public Task<IEnumerable<Status>> GetListFromApi(int? top = null, int? page = null)
        {
            return _apiService.GetListFromApi<Status>("status", top, page);
        }
    }
}
