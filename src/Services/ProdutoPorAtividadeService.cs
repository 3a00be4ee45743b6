/*
 * Handles products per activity, stored locally and fetched from the "produtos/poratividadev2"
 * endpoint. Every read, full or by activity, drops items whose InativoEmpresaList contains the
 * company id from the auth service, parsed to int on each call. Inserts and upserts give a model
 * without an Id a new GUID string before storing it. Populate either replaces the table or, with
 * the deleteall flag false, appends to it.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class ProdutoPorAtividadeService : IProdutoPorAtividadeService
    {
        private readonly IProdutoPorAtividadeRepository _produtoPorAtividadeRepository;
        private readonly IApiService _apiService;
        /// <summary>
        /// Source of the current company id used to filter every read.
        /// </summary>
        private readonly IAuthService _authService;
        public ProdutoPorAtividadeService(IProdutoPorAtividadeRepository produtoPorAtividadeRepository, IApiService apiService, IAuthService authService)
        {
            _produtoPorAtividadeRepository = produtoPorAtividadeRepository;
            _apiService = apiService;
            _authService = authService;
        }

        public Task InsertAsync(ProdutoPorAtividade model)
        {
            // Fills in a missing Id on the caller's own object, so after the call the caller sees
            // the generated GUID. A whitespace Id is not empty and is kept.
            if (string.IsNullOrEmpty(model.Id))
            {
                model.Id = Guid.NewGuid().ToString();
            }

            return _produtoPorAtividadeRepository.InsertAsync(model);
        }

        public Task UpdateAsync(ProdutoPorAtividade model)
        {
            return _produtoPorAtividadeRepository.UpdateAsync(model);
        }

        public async Task UpsertAsync(ProdutoPorAtividade model)
        {
            // Same Id fill as InsertAsync: a model without an Id gets a fresh GUID before the
            // repository upsert sees it.
            if (string.IsNullOrEmpty(model.Id))
            {
                model.Id = Guid.NewGuid().ToString();
            }

            await _produtoPorAtividadeRepository.UpsertAsync(model);
        }

        public Task<ProdutoPorAtividade> GetByIdAsync(string id)
        {
            return _produtoPorAtividadeRepository.GetByIdAsync(id);
        }

        public async Task DeleteAsync(ProdutoPorAtividade model)
        {
            // Because the method is async, the exception is placed in the returned Task and
            // surfaces when the caller awaits it, not at the call itself.
            throw new NotSupportedException();
        }

        public Task DeleteOldAsync(IEnumerable<ProdutoPorAtividade> localList, IEnumerable<ProdutoPorAtividade> list)
        {
            throw new NotSupportedException();
        }

        public async Task Populate(IEnumerable<ProdutoPorAtividade> list)
        {
            await _produtoPorAtividadeRepository.DeleteAllAsync();
            await _produtoPorAtividadeRepository.InsertAllAsync(list);
        }

        /// <summary>
        /// A one-argument call binds to the overload above, which always clears the table. This
        /// overload is reached only when deleteall is passed, and with false it adds the list to
        /// the existing rows.
        /// </summary>
        public async Task Populate(IEnumerable<ProdutoPorAtividade> list, bool deleteall = false)
        {
            if (deleteall)
                await _produtoPorAtividadeRepository.DeleteAllAsync();
            await _produtoPorAtividadeRepository.InsertAllAsync(list);
        }

        public async Task<IEnumerable<ProdutoPorAtividade>> GetAllAsync()
        {
            var query = await _produtoPorAtividadeRepository.GetAllAsync();

            // int.Parse throws FormatException for a non-numeric id and ArgumentNullException for
            // null, after the repository read has already run.
            var empresaId = int.Parse(_authService.EmpresaId);

            // Keeps items whose inactive-company list lacks this company. With the list [3, 5],
            // company 5 drops the item and company 4 keeps it; an empty list always keeps the
            // item. The filter is deferred and runs when the caller enumerates.
            return query.Where(i => i.InativoEmpresaList.All(j => j != empresaId));
        }

        public async Task<IEnumerable<ProdutoPorAtividade>> GetAllAsync(DateTime? dataAlteracao)
        {
            var query = await _produtoPorAtividadeRepository.GetAllAsync(dataAlteracao);

            var empresaId = int.Parse(_authService.EmpresaId);

            // Same company filter, applied to the rows returned for the given change date.
            return query.Where(i => i.InativoEmpresaList.All(j => j != empresaId));
        }

        public async Task<IEnumerable<ProdutoPorAtividadeDTO>> GetProdutoByAtividade(int idProdutoPrincipal, AtividadePadrao tipoAtividade, int? idestagio)
        {
            var query = await _produtoPorAtividadeRepository.GetByprodutoAtividade(idProdutoPrincipal, tipoAtividade, idestagio);

            var empresaId = int.Parse(_authService.EmpresaId);

            // Filters the DTO rows for the main product and activity type in the same way.
            return query.Where(i => i.InativoEmpresaList.All(j => j != empresaId));
        }

        public async Task<IEnumerable<ProdutoPorAtividadeDTO>> GetProdutoByAtividade(AtividadePadrao tipoAtividade, int? idestagio)
        {
            var query = await _produtoPorAtividadeRepository.GetByprodutoAtividade(tipoAtividade, idestagio);

            var empresaId = int.Parse(_authService.EmpresaId);

            // Same filter for the overload without a main product.
            return query.Where(i => i.InativoEmpresaList.All(j => j != empresaId));
        }

        public Task<DateTime> GetLastUpdatedItem()
        {
            return _produtoPorAtividadeRepository.GetLastUpdatedItem();
        }

        public Task<IEnumerable<ProdutoPorAtividade>> GetListFromApi(AtividadePadrao? tipoAtividade, int? top = null, int? page = null)
        {
            // With no tipoAtividade the path is just "produtos/poratividadev2". With a value, it
            // gets "?tipoAtividade=" plus the enum member's name rather than its number, since
            // interpolation uses ToString.
            return _apiService.GetListFromApi<ProdutoPorAtividade>($"{"produtos/poratividadev2"}" +
                $"{(!tipoAtividade.HasValue ? "" : $"?tipoAtividade={tipoAtividade}")}", top, page);
        }
    }
}
