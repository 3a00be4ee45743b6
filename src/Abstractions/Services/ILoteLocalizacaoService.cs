/*
 * Declares int-keyed LoteLocalizacao CRUD with API retrieval, DTO lookup by lot, and its own
 * GetAllAsync. It also has a DateTime query over a lotes string and a launch id whose signature
 * matches the one on IAtividadeLancamentoService.
 */
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface ILoteLocalizacaoService : IBaseService<LoteLocalizacao, int>, IApiServiceGet<LoteLocalizacao>
    {
        Task<IEnumerable<LoteLocalizacaoDTO>> GetFullByLoteAsync(int idLote);
        Task<IEnumerable<LoteLocalizacao>> GetAllAsync();
        Task<DateTime> ObterMaiorDataAtividadeLotes(string lotes, string idLancamento);
    }
}
