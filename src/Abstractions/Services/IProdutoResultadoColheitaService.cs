/*
 * Declares int-keyed ProdutoResultadoColheita CRUD with API retrieval, its own GetAllAsync, and a
 * DateTime last-updated query.
 */
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IProdutoResultadoColheitaService : IBaseService<ProdutoResultadoColheita, int>, IApiServiceGet<ProdutoResultadoColheita>
    {
        /// <summary>
        /// The DTO lookup by product is overloaded for int and string ids.
        /// </summary>
        Task<IEnumerable<ProdutoResultadoColheitaDTO>> GetFullByProdutoAsync(int idProduto);
        Task<IEnumerable<ProdutoResultadoColheitaDTO>> GetFullByProdutoAsync(string idProduto);
        Task<IEnumerable<ProdutoResultadoColheita>> GetAllAsync();
        Task<DateTime> GetLastUpdatedItem();
    }
}
