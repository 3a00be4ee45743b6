/*
 * Declares string-keyed CRUD for AtividadeLancamentoMef records, plus a DTO lookup and a bulk
 * delete that both take an AtividadeLancamento id.
 */
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAtividadeLancamentoMefService : IBaseService<Models.Data.AtividadeLancamentoMef, string>
    {
        Task<IEnumerable<AtividadeLancamentoMefDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento);
        Task DeleteByAtividadeLancamento(string idAtividadeLancamento);
    }
}
