/*
 * Gives repository access to production-cycle product link rows keyed by string id, with no
 * queries beyond those of its generic base.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Repositories
{
    public class CicloProdutivoProdutoRepository : Repository<CicloProdutivoProduto, string>, ICicloProdutivoProdutoRepository
    {
        public CicloProdutivoProdutoRepository(ISqlService sqlService) : base(sqlService)
        {
        }
    }
}
