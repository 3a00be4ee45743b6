/*
 * Gives the app one entry point for harvest-result records per product. Each call goes either to
 * the local repository or, for remote reads, to the shared API service. Single-record writes and
 * reads pass straight through, Populate replaces the whole local set, and GetListFromApi pulls
 * pages from the produtos/resultadodecolheita route. The two dependencies are set once in the
 * constructor and are the only state the class holds.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class ProdutoResultadoColheitaService : IProdutoResultadoColheitaService
    {
        private readonly IProdutoResultadoColheitaRepository _produtoResultadoColheitaRepository;
        private readonly IApiService _apiService;

        /// <summary>
        /// Both dependencies are stored without checks, so a null argument only surfaces as an
        /// exception on the first call that uses it.
        /// </summary>
        public ProdutoResultadoColheitaService(IProdutoResultadoColheitaRepository produtoResultadoColheitaRepository, IApiService apiService)
        {
            _produtoResultadoColheitaRepository = produtoResultadoColheitaRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(ProdutoResultadoColheita model)
        {
            return _produtoResultadoColheitaRepository.InsertAsync(model);
        }

        public Task UpdateAsync(ProdutoResultadoColheita model)
        {
            return _produtoResultadoColheitaRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(ProdutoResultadoColheita model)
        {
            return _produtoResultadoColheitaRepository.UpsertAsync(model);
        }

        public Task<ProdutoResultadoColheita> GetByIdAsync(int id)
        {
            return _produtoResultadoColheitaRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(ProdutoResultadoColheita model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<ProdutoResultadoColheita> localList, IEnumerable<ProdutoResultadoColheita> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Replaces the local rows with the given list. The delete is awaited to completion before
        /// the insert starts, so the new rows are never caught by it; swapping the two calls would
        /// let the delete run over the rows just inserted.
        /// </summary>
        public async Task Populate(IEnumerable<ProdutoResultadoColheita> list)
        {
            await _produtoResultadoColheitaRepository.DeleteAllAsync();
            await _produtoResultadoColheitaRepository.InsertAllAsync(list);
        }

        /// <summary>
        /// Returns DTO projections for one product id. The string overload below hands its
        /// idsProduto text to the repository unchanged, leaving any parsing to the repository.
        /// </summary>
        public Task<IEnumerable<ProdutoResultadoColheitaDTO>> GetFullByProdutoAsync(int idProduto)
        {
            return _produtoResultadoColheitaRepository.GetFullByProdutoAsync(idProduto);
        }

        public Task<IEnumerable<ProdutoResultadoColheitaDTO>> GetFullByProdutoAsync(string idsProduto)
        {
            return _produtoResultadoColheitaRepository.GetFullByProdutoAsync(idsProduto);
        }

        public Task<IEnumerable<ProdutoResultadoColheita>> GetAllAsync()
        {
            return _produtoResultadoColheitaRepository.GetAllAsync();
        }

        public Task<DateTime> GetLastUpdatedItem()
        {
            return _produtoResultadoColheitaRepository.GetLastUpdatedItem();
        }

        /// <summary>
        /// top and page are forwarded as given, null included, so paging is decided by IApiService.
        /// </summary>
        public Task<IEnumerable<ProdutoResultadoColheita>> GetListFromApi(int? top = null, int? page = null)
        {
            return _apiService.GetListFromApi<ProdutoResultadoColheita>("produtos/resultadodecolheita", top, page);
        }
    }
}
