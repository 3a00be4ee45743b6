/*
 * Declares string-keyed ProdutoPorAtividade CRUD and listing, with product DTO reads by activity
 * type, a DateTime last-updated query, and an API fetch with nullable top and page arguments.
 */
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IProdutoPorAtividadeService : IBaseService<ProdutoPorAtividade, string>, IGetAllBaseService<ProdutoPorAtividade>
    {
        /// <summary>
        /// This Populate overload adds deleteall, which defaults to false; the inherited
        /// one-argument Populate remains a separate member.
        /// </summary>
        Task Populate(IEnumerable<ProdutoPorAtividade> list, bool deleteall = false);
        Task<IEnumerable<ProdutoPorAtividadeDTO>> GetProdutoByAtividade(int idProdutoPrincipal, AtividadePadrao tipoAtividade, int? idestagio = null);
        Task<IEnumerable<ProdutoPorAtividadeDTO>> GetProdutoByAtividade(AtividadePadrao tipoAtividade, int? idestagio = null);
        Task<DateTime> GetLastUpdatedItem();
        Task<IEnumerable<ProdutoPorAtividade>> GetListFromApi(AtividadePadrao? tipoAtividade, int? top = null, int? page = null);
    }
}
