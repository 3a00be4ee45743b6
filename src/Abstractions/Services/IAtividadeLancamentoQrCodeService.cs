/*
 * Declares string-keyed CRUD for AtividadeLancamentoQrCode. Unlike the Mef and Produto variants,
 * its per-launch lookup returns the entities themselves, not DTOs.
 */
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAtividadeLancamentoQrCodeService : IBaseService<AtividadeLancamentoQrCode, string>
    {
        Task<IEnumerable<AtividadeLancamentoQrCode>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento);
        Task DeleteByAtividadeLancamento(string idAtividadeLancamento);
    }
}
