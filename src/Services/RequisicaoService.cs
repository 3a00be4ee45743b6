/*
 * Keeps requisitions in sync between the server and the local store. GetListFromApi reads pages
 * from the requisicao/get route, and Populate replaces the local set with a supplied list. The
 * other members pass single records or full reads straight to the repository, with no filtering or
 * transformation.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class RequisicaoService : IRequisicaoService
    {
        private readonly IRequisicaoRepository _requisicaoRepository;
        private readonly IApiService _apiService;

        /// <summary>
        /// Dependencies are kept exactly as passed; nothing here checks them for null.
        /// </summary>
        public RequisicaoService(IRequisicaoRepository requisicaoRepository, IApiService apiService)
        {
            _requisicaoRepository = requisicaoRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(Requisicao model)
        {
            return _requisicaoRepository.InsertAsync(model);
        }

        public Task UpdateAsync(Requisicao model)
        {
            return _requisicaoRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(Requisicao model)
        {
            return _requisicaoRepository.UpsertAsync(model);
        }

        public Task<Requisicao> GetByIdAsync(int id)
        {
            return _requisicaoRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(Requisicao model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<Requisicao> localList, IEnumerable<Requisicao> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The clear is awaited before the insert begins, so inserted rows are never caught by it.
        /// The two steps are separate repository calls.
        /// </summary>
        public async Task Populate(IEnumerable<Requisicao> list)
        {
            await _requisicaoRepository.DeleteAllAsync();
            await _requisicaoRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<Requisicao>> GetAllAsync()
        {
            return _requisicaoRepository.GetAllAsync();
        }

        /// <summary>
        /// top and page go to IApiService unchanged, null included.
        /// </summary>
        public Task<IEnumerable<Requisicao>> GetListFromApi(int? top = null, int? page = null)
        {
            return _apiService.GetListFromApi<Requisicao>("requisicao/get", top, page);
        }
    }
}
