/*
 * Manages product composition records in the local repository and loads them from the
 * "produtos/composicao" endpoint. Besides plain CRUD, it offers a DTO query for one product's
 * composition, a read filtered by change date and the date of the most recently changed stored
 * item. Populate replaces the whole local table. Both single deletion and deletion against a
 * previous list throw NotSupportedException.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class ProdutoComposicaoService : IProdutoComposicaoService
    {
        private readonly IProdutoComposicaoRepository _produtoComposicaoRepository;
        private readonly IApiService _apiService;

        public ProdutoComposicaoService(IProdutoComposicaoRepository produtoComposicaoRepository, IApiService apiService)
        {
            _produtoComposicaoRepository = produtoComposicaoRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(ProdutoComposicao model)
        {
            return _produtoComposicaoRepository.InsertAsync(model);
        }

        public Task UpdateAsync(ProdutoComposicao model)
        {
            return _produtoComposicaoRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(ProdutoComposicao model)
        {
            return _produtoComposicaoRepository.UpsertAsync(model);
        }

        public Task<ProdutoComposicao> GetByIdAsync(int id)
        {
            return _produtoComposicaoRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(ProdutoComposicao model)
        {
            // Throws; single compositions are not removed through this service.
            throw new NotSupportedException();
        }

        public Task DeleteOldAsync(IEnumerable<ProdutoComposicao> localList, IEnumerable<ProdutoComposicao> list)
        {
            throw new NotSupportedException();
        }

        public async Task Populate(IEnumerable<ProdutoComposicao> list)
        {
            // Deleting first makes Populate a full replacement, so composition rows absent from
            // the list are gone afterwards.
            await _produtoComposicaoRepository.DeleteAllAsync();
            await _produtoComposicaoRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<ProdutoComposicaoDTO>> GetFullByProdutoAsync(int idProduto)
        {
            // Returns DTO projections for the given product, assembled by the repository.
            return _produtoComposicaoRepository.GetFullByProdutoAsync(idProduto);
        }
        /// <summary>
        /// Two GetAllAsync overloads: this one returns every stored row, and the next filters by
        /// change date.
        /// </summary>
        public Task<IEnumerable<ProdutoComposicao>> GetAllAsync()
        {
            return _produtoComposicaoRepository.GetAllAsync();
        }

        public Task<IEnumerable<ProdutoComposicao>> GetAllAsync(DateTime? dataAlteracao)
        {
            // Passes the optional date through unchanged; the repository defines what null means.
            return _produtoComposicaoRepository.GetAllAsync(dataAlteracao);
        }

        public Task<DateTime> GetLastUpdatedItem()
        {
            // Returns a non-nullable DateTime, so the repository decides what an empty table
            // yields.
            return _produtoComposicaoRepository.GetLastUpdatedItem();
        }

        public Task<IEnumerable<ProdutoComposicao>> GetListFromApi(int? top = null, int? page = null)
        {
            // Fetches the "produtos/composicao" path, with paging passed through.
            return _apiService.GetListFromApi<ProdutoComposicao>("produtos/composicao", top, page);
        }
    }
}
