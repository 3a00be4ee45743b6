/*
 * Reads batch history rows from historicos_lotes, for one batch or for all of them, by extending a
 * base SELECT built in the constructor.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class LoteHistoricoRepository : Repository<LoteHistorico, string>, ILoteHistoricoRepository
    {
        public readonly string _getFullQuery;
        public LoteHistoricoRepository(ISqlService sqlService)
            : base(sqlService)
        {
            // Has no WHERE clause, so each lookup appends its own filter after it, as the batch
            // lookup does with h.IdLote.
            _getFullQuery =
                @" SELECT
                    h.*
                FROM historicos_lotes AS h";
        }


        public Task<IEnumerable<LoteHistorico>> GetByIdLoteAsync(int idLote)
        {
            return Task.FromResult<IEnumerable<LoteHistorico>>(Connection.Query<LoteHistorico>(_getFullQuery + @"               
                WHERE
                    h.IdLote = ?", idLote));
        }

        public Task<IEnumerable<LoteHistorico>> GetFullAllAsync()
        {
            // Runs the base query with no filter, returning every history row.
            return Task.FromResult<IEnumerable<LoteHistorico>>(Connection.Query<LoteHistorico>(_getFullQuery));
        }
    }
}
