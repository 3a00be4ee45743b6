/*
 * Declares string-keyed CicloProdutivoProduto CRUD with API retrieval, and declares its own
 * GetAllAsync because it does not extend IGetAllBaseService.
 */
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface ICicloProdutivoProdutoService : IBaseService<CicloProdutivoProduto, string>, IApiServiceGet<CicloProdutivoProduto>
    {
        Task<IEnumerable<CicloProdutivoProduto>> GetAllAsync();
    }
}
