/*
 * Declares string-keyed LoteHistorico CRUD, lookups by lot id and in full, an API send whose
 * CommandResult carries LoteHistorico items, and a one-list DeleteOldAsync overload.
 */
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface ILoteHistoricoService : IBaseService<LoteHistorico, string>
    {
        Task<IEnumerable<LoteHistorico>> GetByIdLoteAsync(int idLote);
        Task<IEnumerable<LoteHistorico>> GetFullAllAsync();
        Task<CommandResult<IEnumerable<LoteHistorico>>> SendApi(IEnumerable<LoteHistorico> list);
        Task DeleteOldAsync(IEnumerable<LoteHistorico> list);
    }
}
