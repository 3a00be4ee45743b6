/*
 * Declares storage for LoteHistorico records keyed by string; its queries take an int lote id or
 * no argument.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface ILoteHistoricoRepository : IRepository<LoteHistorico, string>
    {
        Task<IEnumerable<LoteHistorico>> GetByIdLoteAsync(int idLote);
        Task<IEnumerable<LoteHistorico>> GetFullAllAsync();
    }
}
