/*
 * Keeps the local permission records. Writes and the full-list read forward to the repository, and
 * Populate replaces the stored list by clearing the table before a bulk insert. Lookup by id,
 * deletion, pruning of old items and fetching from the API throw NotSupportedException, so
 * permissions reach this store only through the insert, update, upsert and populate calls.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class PermissaoService : IPermissaoService
    {
        private readonly IPermissaoRepository _permissaoRepository;
        private readonly IApiService _apiService;

        public PermissaoService(IPermissaoRepository permissaoRepository, IApiService apiService)
        {
            _permissaoRepository = permissaoRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(Permissao model)
        {
            return _permissaoRepository.InsertAsync(model);
        }

        public Task UpdateAsync(Permissao model)
        {
            return _permissaoRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(Permissao model)
        {
            return _permissaoRepository.UpsertAsync(model);
        }

        public Task<Permissao> GetByIdAsync(string id)
        {
            // Single lookup throws; permissions are read through GetAllAsync.
            throw new NotSupportedException();
        }

        public Task DeleteAsync(Permissao model)
        {
            throw new NotSupportedException();
        }

        public Task DeleteOldAsync(IEnumerable<Permissao> localList, IEnumerable<Permissao> list)
        {
            throw new NotSupportedException();
        }

        public async Task Populate(IEnumerable<Permissao> list)
        {
            // The clear completes before the insert starts, so Populate replaces the stored
            // permissions rather than adding to them.
            await _permissaoRepository.DeleteAllAsync();
            await _permissaoRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<Permissao>> GetAllAsync()
        {
            return _permissaoRepository.GetAllAsync();
        }

        public Task<IEnumerable<Permissao>> GetListFromApi(int? top = null, int? page = null)
        {
            // Throws, so permissions are not fetched from the API through this service.
            throw new NotSupportedException();
        }
    }
}
