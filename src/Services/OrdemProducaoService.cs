/*
 * Serves production order items from two sources: the local repository for storage and grouped DTO
 * queries, and the remote API for fetching and sending them. Most methods forward one call
 * unchanged. The two Populate methods combine a delete with a bulk insert, so that a list fetched
 * from the API replaces local rows. Populate refreshes the whole table, while PopulateById
 * replaces only the orders present in the given list.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class OrdemProducaoService : IOrdemProducaoService
    {
        /// <summary>
        /// Local store; every read and write except the API calls goes here.
        /// </summary>
        private readonly IOrdemProducaoRepository _ordemProducaoRepository;
        /// <summary>
        /// Remote endpoint client, used here only for the "ordemproducao" paths.
        /// </summary>
        private readonly IApiService _apiService;

        public OrdemProducaoService(IOrdemProducaoRepository ordemProducaoRepository, IApiService apiService)
        {
            _ordemProducaoRepository = ordemProducaoRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(OrdemProducaoProduto model)
        {
            return _ordemProducaoRepository.InsertAsync(model);
        }

        public Task UpdateAsync(OrdemProducaoProduto model)
        {
            return _ordemProducaoRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(OrdemProducaoProduto model)
        {
            return _ordemProducaoRepository.UpsertAsync(model);
        }

        public Task<OrdemProducaoProduto> GetByIdAsync(string id)
        {
            return _ordemProducaoRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(OrdemProducaoProduto model)
        {
            // Deletes by the model's IdOC wrapped in a one-element list, through the same
            // repository call PopulateById uses for a batch.
            return _ordemProducaoRepository.DeleteByIdOP(new List<int> { model.IdOC });
        }

        public Task DeleteOldAsync(IEnumerable<OrdemProducaoProduto> localList, IEnumerable<OrdemProducaoProduto> list)
        {
            throw new NotSupportedException();
        }

        public async Task Populate(IEnumerable<OrdemProducaoProduto> list)
        {
            // Clearing first makes the result a replacement of the stored rows, not a merge with
            // them.
            await _ordemProducaoRepository.DeleteAllAsync();
            await _ordemProducaoRepository.InsertAllAsync(list);
        }

        /// <summary>
        /// Implemented explicitly, so an OrdemProducaoService reference shows only GetAllAsync(int
        /// empresa). This parameterless version is reached through the interface.
        /// </summary>
        Task<IEnumerable<OrdemProducaoProduto>> IGetAllBaseService<OrdemProducaoProduto>.GetAllAsync()
        {
            return _ordemProducaoRepository.GetAllAsync();
        }

        public Task<IEnumerable<OrdemProducaoProduto>> GetListFromApi(int? top = null, int? page = null)
        {
            return _apiService.GetListFromApi<OrdemProducaoProduto>("ordemproducao", top, page);
        }

        public Task<IEnumerable<OrdemProducaoDTO>> GetAllAsync(int empresa)
        {
            return _ordemProducaoRepository.GetAllOrdemProducaoGroupedAsync(empresa);
        }
        public Task<OrdemProducaoDTO> GetById(int empresa, int idop)
        {
            return _ordemProducaoRepository.GetById(empresa, idop);
        }

        public Task<OrdemProducaoDTO> GetByCodigoPedidoCVH(int empresa, string codigo)
        {
            return _ordemProducaoRepository.GetByCodigoPedidoCVH(empresa, codigo);
        }

        public Task<IEnumerable<OrdemProducaoProdutoDTO>> GetAllAsyncByOrdemProducao(List<int> idsOrdemProducao)
        {
            return _ordemProducaoRepository.GetAllAsyncByOrdemProducao(idsOrdemProducao);
        }

        public Task<IEnumerable<OrdemProducaoProduto>> GetListFromApiById(int idOP)
        {
            // With idOP 42 the requested path is "ordemproducao/getbyid?idOP=42", with no top or
            // page passed.
            return _apiService.GetListFromApi<OrdemProducaoProduto>($"{"ordemproducao/getbyid"}?idOP={idOP}");
        }

        public Task<IEnumerable<OrdemProducaoProduto>> GetListFromApiByIdCodigoPedidoCVH(string codigo)
        {
            return _apiService.GetListFromApi<OrdemProducaoProduto>($"{"ordemproducao/getbyidpedidocvh"}?codigo={codigo}");
        }

        public Task<CommandResult<IEnumerable<OrdemProducaoProdutoDTO>>> SendOrdemProducao(IEnumerable<OrdemProducaoProdutoDTO> ordemProducao)
        {
            // Posts the DTO list to the expedition endpoint and returns the API's CommandResult
            // wrapping a DTO list.
            return _apiService.Post<OrdemProducaoProdutoDTO>("ordemproducao/expedicao", ordemProducao);
        }

        public async Task PopulateById( IEnumerable<OrdemProducaoProduto> list)
        {
            // Removes only rows whose IdOC appears in the list, so other orders stay. The list is
            // enumerated here and again by the insert, so a lazy sequence is evaluated twice.
            await _ordemProducaoRepository.DeleteByIdOP(list.Select(i => i.IdOC));
            await _ordemProducaoRepository.InsertAllAsync(list);
        }
    }
}
