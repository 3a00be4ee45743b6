/*
 * Declares storage for AtividadeLancamentoQrCode records keyed by string; its lancamento query
 * returns stored entities directly rather than DTOs.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IAtividadeLancamentoQrCodeRepository : IRepository<AtividadeLancamentoQrCode, string>
    {
        Task<IEnumerable<AtividadeLancamentoQrCode>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento);
    }
}
