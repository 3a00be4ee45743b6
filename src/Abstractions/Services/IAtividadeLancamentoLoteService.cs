/*
 * Service contract for AtividadeLancamentoLote built only on the base service, adding a DTO query
 * and a delete that both take a string lancamento id.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAtividadeLancamentoLoteService
        : IBaseService<AtividadeLancamentoLote, string>
    {
        Task<IEnumerable<AtividadeLancamentoLoteDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento);

        Task DeleteByAtividadeLancamento(string idAtividadeLancamento);
    }
}
