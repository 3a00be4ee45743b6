/*
 * Declares int-keyed ProdutoComercial CRUD with API retrieval, plus GetByProdutoId and an API
 * fetch that both filter by an integer product id.
 */
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IProdutoComercialService : IBaseService<ProdutoComercial, int>, IApiServiceGet<ProdutoComercial>
    {
        Task<IEnumerable<ProdutoComercial>> GetByProdutoId(int idProduto);
        Task<IEnumerable<ProdutoComercial>> GetListFromApiByIdProduto(int idProduto);
    }
}
