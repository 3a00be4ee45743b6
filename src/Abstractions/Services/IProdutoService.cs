/*
 * Declares int-keyed Produto CRUD, listing and API retrieval, plus a filter that takes any number
 * of TipoProduto values through params, and a DateTime last-updated query.
 */
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IProdutoService : IBaseService<Produto, int>, IGetAllBaseService<Produto>, IApiServiceGet<Produto>
    {
        Task<IEnumerable<Produto>> GetAllByTipoAsync(params TipoProduto[] tipos);
        Task<DateTime> GetLastUpdatedItem();
    }
}
