/*
 * Keeps production cycles in two places. The local repository answers all reads, writes and the
 * product filter. The API service is used only by GetListFromApi on the "ciclosprodutivos" route.
 * Apart from Populate, which awaits a clear and then an insert, every method hands its arguments
 * to one dependency and returns that task as is. GetListFromApi and Populate share the
 * CicloProdutivo type, so a fetched list can replace the stored cycles.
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
    /// Production cycles, cached locally and refreshed from the "ciclosprodutivos" API route.
    /// Queries can be filtered by product.
    /// </summary>
    public class CicloProdutivoService : ICicloProdutivoService
    {
        private readonly ICicloProdutivoRepository _cicloProdutivoRepository;
        private readonly IApiService _apiService;

        public CicloProdutivoService(ICicloProdutivoRepository cicloProdutivoRepository, IApiService apiService)
        {
            _cicloProdutivoRepository = cicloProdutivoRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(CicloProdutivo model)
        {
            return _cicloProdutivoRepository.InsertAsync(model);
        }

        public Task UpdateAsync(CicloProdutivo model)
        {
            return _cicloProdutivoRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(CicloProdutivo model)
        {
            return _cicloProdutivoRepository.UpsertAsync(model);
        }

        public Task<CicloProdutivo> GetByIdAsync(int id)
        {
            return _cicloProdutivoRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(CicloProdutivo model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<CicloProdutivo> localList, IEnumerable<CicloProdutivo> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clears the stored cycles and inserts the given list; an empty list leaves the table
        /// empty.
        /// </summary>
        public async Task Populate(IEnumerable<CicloProdutivo> list)
        {
            // The insert runs only once the clear has completed. An exception from DeleteAllAsync
            // skips InsertAllAsync, so the stored cycles stay.
            await _cicloProdutivoRepository.DeleteAllAsync();
            await _cicloProdutivoRepository.InsertAllAsync(list);
        }

        /// <summary>
        /// idProduto is a string while the cycles' own key is an int; the query by product is done
        /// entirely in the repository.
        /// </summary>
        public Task<IEnumerable<CicloProdutivo>> GetFullByProdutoAsync(string idProduto)
        {
            return _cicloProdutivoRepository.GetFullByProdutoAsync(idProduto);
        }

        public Task<IEnumerable<CicloProdutivo>> GetAllAsync()
        {
            return _cicloProdutivoRepository.GetAllAsync();
        }

        public Task<IEnumerable<CicloProdutivo>> GetListFromApi(int? top = null, int? page = null)
        {
            // top and page are forwarded as given; null values are forwarded as null.
            return _apiService.GetListFromApi<CicloProdutivo>("ciclosprodutivos", top, page);
        }
    }
}
