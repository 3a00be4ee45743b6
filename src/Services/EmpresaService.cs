/*
 * Wraps IEmpresaRepository and IApiService for Empresa records. Reads and single-record writes are
 * handed to the repository as they are, and the API list comes from the empresas endpoint.
 * Populate wipes the local table and refills it from a list.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class EmpresaService : IEmpresaService
    {
        private readonly IEmpresaRepository _empresaRepository;
        private readonly IApiService _apiService;

        public EmpresaService(IEmpresaRepository empresaRepository, IApiService apiService)
        {
            _empresaRepository = empresaRepository;
            _apiService = apiService;
        }

        /// <summary>
        /// Returns the repository's task unchanged.
        /// </summary>
        public Task InsertAsync(Empresa model)
        {
            return _empresaRepository.InsertAsync(model);
        }

        public Task UpdateAsync(Empresa model)
        {
            return _empresaRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(Empresa model)
        {
            return _empresaRepository.UpsertAsync(model);
        }

        public Task<Empresa> GetByIdAsync(int id)
        {
            return _empresaRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(Empresa model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<Empresa> localList, IEnumerable<Empresa> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The two steps run in sequence: rows absent from list are removed, and an empty list
        /// leaves no rows. A failure in InsertAllAsync comes after the delete has already finished.
        /// </summary>
        public async Task Populate(IEnumerable<Empresa> list)
        {
            await _empresaRepository.DeleteAllAsync();
            await _empresaRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<Empresa>> GetAllAsync()
        {
            return _empresaRepository.GetAllAsync();
        }

        /// <summary>
        /// top and page are forwarded to IApiService as given.
        /// </summary>
        public Task<IEnumerable<Empresa>> GetListFromApi(int? top = null, int? page = null)
        {
            return _apiService.GetListFromApi<Empresa>("empresas", top, page);
        }
    }
}
