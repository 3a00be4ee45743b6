/*
 * Keeps the links between production cycles and products in two places. The local repository
 * serves every query and write. The API service is reached only through GetListFromApi. Each
 * method forwards its arguments unchanged and returns the callee's task, except Populate, which
 * runs a clear and then an insert as two awaited steps. A list from GetListFromApi has the type
 * Populate takes, so a fetched list can replace the local rows in one call.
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
    /// Products linked to each production cycle, cached locally and refreshed from the
    /// "ciclosprodutivos/produtos" API route.
    /// </summary>
    public class CicloProdutivoProdutoService : ICicloProdutivoProdutoService
    {
        private readonly ICicloProdutivoProdutoRepository _cicloProdutivoProdutoRepository;
        private readonly IApiService _apiService;

        public CicloProdutivoProdutoService(ICicloProdutivoProdutoRepository cicloProdutivoProdutoRepository, IApiService apiService)
        {
            _cicloProdutivoProdutoRepository = cicloProdutivoProdutoRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(CicloProdutivoProduto model)
        {
            return _cicloProdutivoProdutoRepository.InsertAsync(model);
        }

        public Task UpdateAsync(CicloProdutivoProduto model)
        {
            return _cicloProdutivoProdutoRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(CicloProdutivoProduto model)
        {
            return _cicloProdutivoProdutoRepository.UpsertAsync(model);
        }

        /// <summary>
        /// Links are looked up by a string key, unlike activities and cycles, which use an int.
        /// </summary>
        public Task<CicloProdutivoProduto> GetByIdAsync(string id)
        {
            return _cicloProdutivoProdutoRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(CicloProdutivoProduto model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<CicloProdutivoProduto> localList, IEnumerable<CicloProdutivoProduto> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clears the stored links and inserts the given list; an empty list leaves the table empty.
        /// </summary>
        public async Task Populate(IEnumerable<CicloProdutivoProduto> list)
        {
            // The clear must finish before the insert starts. A failure in DeleteAllAsync stops
            // the method before InsertAllAsync, leaving the old links in place.
            await _cicloProdutivoProdutoRepository.DeleteAllAsync();
            await _cicloProdutivoProdutoRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<CicloProdutivoProduto>> GetAllAsync()
        {
            return _cicloProdutivoProdutoRepository.GetAllAsync();
        }

        public Task<IEnumerable<CicloProdutivoProduto>> GetListFromApi(int? top = null, int? page = null)
        {
            // The route sits under "ciclosprodutivos"; top and page go to the API service
            // unchanged, null included.
            return _apiService.GetListFromApi<CicloProdutivoProduto>("ciclosprodutivos/produtos", top, page);
        }
    }
}
