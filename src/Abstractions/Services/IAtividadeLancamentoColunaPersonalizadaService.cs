/*
 * Service contract for AtividadeLancamentoColunasPersonalizadas built only on the base service,
 * with no get-all or API-fetch contract.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAtividadeLancamentoColunaPersonalizadaService
        : IBaseService<AtividadeLancamentoColunasPersonalizadas, string>
    {
        Task<IEnumerable<AtividadeLancamentoColunasPersonalizadasDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento, int idAtividade);

        /// <summary>
        /// Delete takes the same string and int pair as the query above.
        /// </summary>
        Task DeleteByAtividadeLancamento(string idAtividadeLancamento, int idAtividade);
    }
}
