/*
 * Declares int-keyed CicloProdutivo CRUD, full listing and API retrieval, plus a lookup by product
 * id that takes the id as a string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CicloProdutivo = FENLEVIA.App.Models.Data.CicloProdutivo;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface ICicloProdutivoService : IBaseService<CicloProdutivo, int>, IGetAllBaseService<CicloProdutivo>, IApiServiceGet<CicloProdutivo>
    {
        Task<IEnumerable<CicloProdutivo>> GetFullByProdutoAsync(string idProduto);
    }
}
