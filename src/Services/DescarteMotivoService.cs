/*
 * Wraps IDescarteMotivoRepository and IApiService for DescarteMotivo records. Single-record reads
 * and writes go straight to the repository, and GetListFromApi reads the descartes/motivos
 * endpoint. Populate replaces the whole local table with a given list.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class DescarteMotivoService : IDescarteMotivoService
    {
        private readonly IDescarteMotivoRepository _descarteMotivoRepository;
        private readonly IApiService _apiService;

        public DescarteMotivoService(IDescarteMotivoRepository descarteMotivoRepository, IApiService apiService)
        {
            _descarteMotivoRepository = descarteMotivoRepository;
            _apiService = apiService;
        }

        /// <summary>
        /// Passes the call through to the repository and returns its task unchanged.
        /// </summary>
        public Task InsertAsync(DescarteMotivo model)
        {
            return _descarteMotivoRepository.InsertAsync(model);
        }

        public Task UpdateAsync(DescarteMotivo model)
        {
            return _descarteMotivoRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(DescarteMotivo model)
        {
            return _descarteMotivoRepository.UpsertAsync(model);
        }

        public Task<DescarteMotivo> GetByIdAsync(int id)
        {
            return _descarteMotivoRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(DescarteMotivo model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<DescarteMotivo> localList, IEnumerable<DescarteMotivo> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deletes first and then inserts, so rows missing from list do not survive, and an empty
        /// list leaves the table empty. If InsertAllAsync fails after the delete has completed, the
        /// old rows are already gone.
        /// </summary>
        public async Task Populate(IEnumerable<DescarteMotivo> list)
        {
            await _descarteMotivoRepository.DeleteAllAsync();
            await _descarteMotivoRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<DescarteMotivo>> GetAllAsync()
        {
            return _descarteMotivoRepository.GetAllAsync();
        }

        /// <summary>
        /// top and page go to IApiService unchanged, including null.
        /// </summary>
        public Task<IEnumerable<DescarteMotivo>> GetListFromApi(int? top = null, int? page = null)
        {
            return _apiService.GetListFromApi<DescarteMotivo>("descartes/motivos", top, page);
        }
    }
}
