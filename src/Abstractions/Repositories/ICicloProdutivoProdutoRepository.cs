/*
 * Repository of CicloProdutivoProduto, keyed by string ids; adds no members.
 */
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface ICicloProdutivoProdutoRepository : IRepository<CicloProdutivoProduto, string>
    {
    }
}
