/*
 * Declares storage for OrdemProducaoProduto records keyed by string, adding grouped ordem queries,
 * lookups and deletes that use int ordem ids and an int empresa.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IOrdemProducaoRepository : IRepository<OrdemProducaoProduto, string>
    {
        Task<IEnumerable<OrdemProducaoDTO>> GetAllOrdemProducaoGroupedAsync(int empresa);
        /// <summary>
        /// Takes a List of int ordem ids and returns product-level DTOs for them.
        /// </summary>
        Task<IEnumerable<OrdemProducaoProdutoDTO>> GetAllAsyncByOrdemProducao(List<int> idsOrdemProducao);
        /// <summary>
        /// Deletes by int ordem ids, unlike the string-keyed DeleteAsync inherited from
        /// IRepository.
        /// </summary>
        Task DeleteByIdOP(IEnumerable<int> idOP);
        Task<OrdemProducaoDTO> GetById(int empresa, int idop);
        Task<OrdemProducaoDTO> GetByCodigoPedidoCVH(int empresa, string codigo);
    }
}
