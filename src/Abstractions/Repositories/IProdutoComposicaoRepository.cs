/*
 * Declares storage for ProdutoComposicao records keyed by int, also exposing the latest update
 * date through IRepositoryGetLastUpdatedItem.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IProdutoComposicaoRepository : IRepository<ProdutoComposicao, int>, IRepositoryGetLastUpdatedItem
    {
        Task<IEnumerable<ProdutoComposicaoDTO>> GetFullByProdutoAsync(int idProduto);
        /// <summary>
        /// Overloads the inherited parameterless GetAllAsync with a nullable change date, so
        /// callers may pass null.
        /// </summary>
        Task<IEnumerable<ProdutoComposicao>> GetAllAsync(DateTime? dataAlteracao);
    }
}
