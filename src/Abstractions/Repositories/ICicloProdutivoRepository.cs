/*
 * Declares storage for CicloProdutivo records keyed by int; its query takes the produto id as a
 * string, not an int.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface ICicloProdutivoRepository : IRepository<CicloProdutivo, int>
    {
        Task<IEnumerable<CicloProdutivo>> GetFullByProdutoAsync(string idProduto);
    }
}
