/*
 * Declares storage for Produto records keyed by int, adding type filtering, date-based listing,
 * bulk insert, delete-all and the latest-update date.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IProdutoRepository : IRepository<Produto, int>, IRepositoryGetLastUpdatedItem
    {
        /// <summary>
        /// Takes its types as params, so callers can pass any number of TipoProduto values,
        /// including none.
        /// </summary>
        Task<IEnumerable<Produto>> GetAllByTipoAsync(params Enums.TipoProduto[] tipos);
        Task<IEnumerable<Produto>> GetAllAsync(DateTime? dataAlteracao);

        Task InsertBulk(IEnumerable<Produto> list);

        /// <summary>
        /// Declared next to the inherited DeleteAllAsync without the Async suffix, so the two names
        /// are easy to confuse.
        /// </summary>
        Task DeleteAll();
    }
}
