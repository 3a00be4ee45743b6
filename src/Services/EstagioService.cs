/*
 * Wraps IEstagioRepository and IApiService for Estagio records. Single-record operations and reads
 * delegate to the repository, including a lookup filtered by production-cycle id. The API list is
 * fetched from ciclosprodutivos/estagios. Populate swaps the local contents for a supplied list.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class EstagioService : IEstagioService
    {
        private readonly IEstagioRepository _estagioRepository;
        private readonly IApiService _apiService;

        public EstagioService(IEstagioRepository estagioRepository, IApiService apiService)
        {
            _estagioRepository = estagioRepository;
            _apiService = apiService;
        }

        /// <summary>
        /// Returns the repository's task without awaiting it.
        /// </summary>
        public Task InsertAsync(Estagio model)
        {
            return _estagioRepository.InsertAsync(model);
        }

        public Task UpdateAsync(Estagio model)
        {
            return _estagioRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(Estagio model)
        {
            return _estagioRepository.UpsertAsync(model);
        }

        public Task<Estagio> GetByIdAsync(int id)
        {
            return _estagioRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(Estagio model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<Estagio> localList, IEnumerable<Estagio> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deletes before inserting, so the table ends up with only what list supplies, and none at
        /// all for an empty list. If the insert fails after the delete, the earlier rows are not
        /// restored.
        /// </summary>
        public async Task Populate(IEnumerable<Estagio> list)
        {
            await _estagioRepository.DeleteAllAsync();
            await _estagioRepository.InsertAllAsync(list);
        }

        /// <summary>
        /// The repository does the filtering on the given id; this method passes it through
        /// unchanged.
        /// </summary>
        public Task<IEnumerable<Estagio>> GetAllByCicloProdutivoAsync(int idCicloProdutivo)
        {
            return _estagioRepository.GetAllByCicloProdutivoAsync(idCicloProdutivo);
        }

        /// <summary>
        /// top and page reach IApiService unchanged.
        /// </summary>
        public Task<IEnumerable<Estagio>> GetListFromApi(int? top = null, int? page = null)
        {
            return _apiService.GetListFromApi<Estagio>("ciclosprodutivos/estagios", top, page);
        }

        public Task<IEnumerable<Estagio>> GetAllAsync()
        {
            return _estagioRepository.GetAllAsync();
        }
    }
}
