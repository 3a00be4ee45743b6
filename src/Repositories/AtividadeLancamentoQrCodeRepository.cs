/*
 * Reads the QR code rows stored for an activity entry and returns the entity type itself, since no
 * other table is joined.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class AtividadeLancamentoQrCodeRepository : Repository<AtividadeLancamentoQrCode, string>, IAtividadeLancamentoQrCodeRepository
    {
        public AtividadeLancamentoQrCodeRepository(ISqlService sqlService) : base(sqlService)
        {
        }

        /// <summary>
        /// Applies a plain filter on IdAtividadeLancamento. The query completes before the task is
        /// handed back, and no match gives an empty list.
        /// </summary>
        public Task<IEnumerable<AtividadeLancamentoQrCode>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento) =>
            Task.FromResult(Connection.Query<AtividadeLancamentoQrCode>(@"
                SELECT alqr.*
                FROM atividade_lancamento_qrcode alqr
                WHERE 
                    alqr.IdAtividadeLancamento = ?", idAtividadeLancamento) as IEnumerable<AtividadeLancamentoQrCode>);
    }
}
