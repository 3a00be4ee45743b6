/*
 * Serves products to the app. Reads and writes go through the local repository, and remote pages
 * come from the produtos route via the API service. The three list reads differ from the
 * pass-through members: each loads the repository result, then drops every product marked inactive
 * for the signed-in company, whose id is read from the auth service at call time. Populate swaps
 * the stored set by deleting before inserting.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class ProdutoService : IProdutoService
    {
        private readonly IProdutoRepository _produtoRepository;
        private readonly IApiService _apiService;
        private readonly IAuthService _authService;

        public ProdutoService(IProdutoRepository produtoRepository, IApiService apiService, IAuthService authService)
        {
            _produtoRepository = produtoRepository;
            _apiService = apiService;
            _authService = authService;
        }

        public Task InsertAsync(Produto model)
        {
            return _produtoRepository.InsertAsync(model);
        }

        public Task UpdateAsync(Produto model)
        {
            return _produtoRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(Produto model)
        {
            return _produtoRepository.UpsertAsync(model);
        }

        public Task<Produto> GetByIdAsync(int id)
        {
            return _produtoRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(Produto model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<Produto> localList, IEnumerable<Produto> list)
        {
            throw new NotImplementedException();
        }

        public async Task Populate(IEnumerable<Produto> list)
        {
            await _produtoRepository.DeleteAllAsync();
            await _produtoRepository.InsertAllAsync(list);
        }

        /// <summary>
        /// EmpresaId is parsed after the repository read, so a missing or non-numeric id makes
        /// int.Parse throw only once the list is already loaded. A product is kept when no entry of
        /// its InativoEmpresaList equals the company id, and an empty list keeps it. For company 7,
        /// a product with [3, 7] is dropped and one with [3] stays.
        /// </summary>
        public async Task<IEnumerable<Produto>> GetAllAsync()
        {
            var list = await _produtoRepository.GetAllAsync();
            var empresaId = int.Parse(_authService.EmpresaId);
            // Where is deferred, so the filter runs when the caller enumerates, but empresaId is
            // already fixed by then. A null InativoEmpresaList would make All throw at that point.
            return list.Where(i => i.InativoEmpresaList.All(j => j != empresaId));
        }

        /// <summary>
        /// Applies the same company filter, after the repository narrows by dataAlteracao, which is
        /// passed on unchanged with null included.
        /// </summary>
        public async Task<IEnumerable<Produto>> GetAllAsync(DateTime? dataAlteracao)
        {
            var list = await _produtoRepository.GetAllAsync(dataAlteracao);
            var empresaId = int.Parse(_authService.EmpresaId);
            return list.Where(i => i.InativoEmpresaList.All(j => j != empresaId));
        }

        /// <summary>
        /// tipos is forwarded as the array received, so a call with no arguments passes an empty
        /// array. The company filter is then applied to whatever comes back.
        /// </summary>
        public async Task<IEnumerable<Produto>> GetAllByTipoAsync(params TipoProduto[] tipos)
        {
            var list = await _produtoRepository.GetAllByTipoAsync(tipos);
            var empresaId = int.Parse(_authService.EmpresaId);
            return list.Where(i => i.InativoEmpresaList.All(j => j != empresaId));
        }

        public Task<IEnumerable<Produto>> GetListFromApi(int? top = null, int? page = null)
        {
            return _apiService.GetListFromApi<Produto>("produtos", top, page);
        }

        public Task<DateTime> GetLastUpdatedItem()
        {
            return _produtoRepository.GetLastUpdatedItem();
        }
    }
}
