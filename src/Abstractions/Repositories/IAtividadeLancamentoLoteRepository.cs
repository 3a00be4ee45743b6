/*
 * Declares storage for AtividadeLancamentoLote records keyed by string; its query takes a string
 * lancamento id and returns a sequence of DTOs.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IAtividadeLancamentoLoteRepository : IRepository<AtividadeLancamentoLote, string>
    {
        Task<IEnumerable<AtividadeLancamentoLoteDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento);
    }
}
