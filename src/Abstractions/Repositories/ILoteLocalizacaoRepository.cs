/*
 * Declares storage for LoteLocalizacao records keyed by int, adding a date query over lotes passed
 * as one string and a DTO lookup by lote.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface ILoteLocalizacaoRepository : IRepository<LoteLocalizacao, int>
    {
        /// <summary>
        /// This overload takes only lotes, while the IAtividadeLancamentoRepository method with the
        /// same name also needs a lancamento id.
        /// </summary>
        Task<DateTime> ObterMaiorDataAtividadeLotes(string lotes);
        
        Task<IEnumerable<LoteLocalizacaoDTO>> GetFullByLoteAsync(int idLote);
    }
}
