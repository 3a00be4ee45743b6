/*
 * Handles commercial product records, reading and writing them in the local repository and
 * fetching them from the "produtos/comercial" endpoint. Fetching comes in two forms: the paged
 * full list and the list for one product. Local reads by product id mirror the second form.
 * Populate swaps the local table for a given list.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class ProdutoComercialService : IProdutoComercialService
    {
        private readonly IProdutoComercialRepository _produtoComercialRepository;
        private readonly IApiService _apiService;

        public ProdutoComercialService(IProdutoComercialRepository produtoComercialRepository, IApiService apiService)
        {
            _produtoComercialRepository = produtoComercialRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(ProdutoComercial model)
        {
            return _produtoComercialRepository.InsertAsync(model);
        }

        public Task UpdateAsync(ProdutoComercial model)
        {
            return _produtoComercialRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(ProdutoComercial model)
        {
            return _produtoComercialRepository.UpsertAsync(model);
        }

        public Task<ProdutoComercial> GetByIdAsync(int id)
        {
            return _produtoComercialRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(ProdutoComercial model)
        {
            // Deletes by the model's Id only; the model's other fields play no part.
            return _produtoComercialRepository.DeleteById(model.Id);
        }

        public Task DeleteOldAsync(IEnumerable<ProdutoComercial> localList, IEnumerable<ProdutoComercial> list)
        {
            throw new NotSupportedException();
        }

        public async Task Populate(IEnumerable<ProdutoComercial> list)
        {
            // Clear before insert, so stored rows are replaced rather than merged.
            await _produtoComercialRepository.DeleteAllAsync();
            await _produtoComercialRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<ProdutoComercial>> GetListFromApi(int? top = null, int? page = null)
        {
            return _apiService.GetListFromApi<ProdutoComercial>("produtos/comercial", top, page);
        }

        public Task<IEnumerable<ProdutoComercial>> GetListFromApiByIdProduto(int idProduto)
        {
            // With idProduto 7 the path is "produtos/comercial?idproduto=7", sent without top or
            // page; the filter travels as the idproduto query parameter.
            return _apiService.GetListFromApi<ProdutoComercial>($"{"produtos/comercial"}?idproduto={idProduto}");
        }

        public Task<IEnumerable<ProdutoComercial>> GetByProdutoId(int idproduto)
        {
            // Local counterpart of GetListFromApiByIdProduto; the repository filters stored rows
            // by product id.
            return _produtoComercialRepository.GetByProdutoId(idproduto);
        }
    }
}
