/*
 * Declares string-keyed CRUD over OrdemProducaoProduto. It adds order DTO reads by company, id and
 * CVH code, product DTOs for a list of order ids, API pulls by id or code, and a batch send.
 */
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IOrdemProducaoService : IBaseService<OrdemProducaoProduto, string>, IGetAllBaseService<OrdemProducaoProduto>, IApiServiceGet<OrdemProducaoProduto>
    {
        /// <summary>
        /// This GetAllAsync overload takes a company id and returns OrdemProducaoDTO. It is
        /// separate from the inherited parameterless GetAllAsync, which returns
        /// OrdemProducaoProduto.
        /// </summary>
        Task<IEnumerable<OrdemProducaoDTO>> GetAllAsync(int empresa);
        Task<OrdemProducaoDTO> GetById(int empresa, int idop);
        Task<OrdemProducaoDTO> GetByCodigoPedidoCVH(int empresa, string codigo);
        Task<IEnumerable<OrdemProducaoProdutoDTO>> GetAllAsyncByOrdemProducao(List<int> idsOrdemProducao);
        Task PopulateById(IEnumerable<OrdemProducaoProduto> list);
        Task<IEnumerable<OrdemProducaoProduto>> GetListFromApiById(int idOP);
        Task<IEnumerable<OrdemProducaoProduto>> GetListFromApiByIdCodigoPedidoCVH(string codigo);
        Task<CommandResult<IEnumerable<OrdemProducaoProdutoDTO>>> SendOrdemProducao(IEnumerable<OrdemProducaoProdutoDTO> ordemProducao);
    }
}
