/*
 * Declares storage for ProdutoResultadoColheita records keyed by int, with DTO queries by produto
 * and date-based listing.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IProdutoResultadoColheitaRepository : IRepository<ProdutoResultadoColheita, int>, IRepositoryGetLastUpdatedItem
    {
        Task<IEnumerable<ProdutoResultadoColheitaDTO>> GetFullByProdutoAsync(int idProduto);
        /// <summary>
        /// Overloads the int version with a string produto id, so callers holding either type can
        /// query directly.
        /// </summary>
        Task<IEnumerable<ProdutoResultadoColheitaDTO>> GetFullByProdutoAsync(string idProduto);
        /// <summary>
        /// Overloads the inherited parameterless GetAllAsync with a nullable change date.
        /// </summary>
        Task<IEnumerable<ProdutoResultadoColheita>> GetAllAsync(DateTime? dataAlteracao);
    }
}
