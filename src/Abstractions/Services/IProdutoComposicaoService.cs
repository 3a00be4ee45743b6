/*
 * Declares int-keyed ProdutoComposicao CRUD with API retrieval, DTO reads by product, its own
 * GetAllAsync, and a GetLastUpdatedItem that returns a DateTime.
 */
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IProdutoComposicaoService : IBaseService<ProdutoComposicao, int>, IApiServiceGet<ProdutoComposicao>
    {
        Task<IEnumerable<ProdutoComposicaoDTO>> GetFullByProdutoAsync(int idProduto);
        Task<IEnumerable<ProdutoComposicao>> GetAllAsync();
        Task<DateTime> GetLastUpdatedItem();
    }
}
