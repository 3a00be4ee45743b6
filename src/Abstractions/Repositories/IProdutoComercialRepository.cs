/*
 * Declares storage for ProdutoComercial records keyed by int, adding a lookup by produto id and a
 * delete by id.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IProdutoComercialRepository : IRepository<ProdutoComercial, int>
    {
        Task<IEnumerable<ProdutoComercial>> GetByProdutoId(int idProduto);
        /// <summary>
        /// Exists alongside the inherited DeleteAsync(int), which takes the same key type.
        /// </summary>
        Task DeleteById(int id);
    }
}
