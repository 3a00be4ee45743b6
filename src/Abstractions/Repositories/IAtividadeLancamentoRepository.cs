/*
 * Declares storage for AtividadeLancamento records keyed by string, adding DTO queries, paging,
 * lote-based checks and a job-id update.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IAtividadeLancamentoRepository : IRepository<AtividadeLancamento, string>
    {
        /// <summary>
        /// Obtem todos os itens relacionados ao lançamento
        /// </summary>
        Task<AtividadeLancamentoDTO> GetFullByIdAsync(string id);

        /// <summary>
        /// The optional flag defaults to false, so a call with no argument applies no job-id
        /// restriction from this parameter.
        /// </summary>
        Task<IEnumerable<AtividadeLancamentoDTO>> GetFullAllAsync(bool onlyHasIdJob = false);

        /// <summary>
        /// lastId is an int even though this entity's key is a string, so callers must supply
        /// whatever int value the implementation pages on.
        /// </summary>
        Task<IEnumerable<AtividadeLancamentoDTO>> GetPagedAsync(int top, int lastId);

        /// <summary>
        /// Lotes arrive as one string rather than a collection, so the caller must build that
        /// string in the format the implementation expects.
        /// </summary>
        Task<DateTime> ObterMaiorDataAtividadeLotes(string lotes, string idLancamento);

        /// <summary>
        /// Both flags default to false, and the result is list-item DTOs rather than full
        /// lancamento DTOs.
        /// </summary>
        Task<IEnumerable<AtividadeLancamentoListItemDTO>> GetAllFinishedAsync(bool planejamento = false, bool onlyIsSyncOnline = false);
        Task<bool> VerificaJaExisteAtividade(string lotes, string idLancamento, Enums.AtividadePadrao atividadePadrao);

        Task<IEnumerable<AtividadeLancamentoDTO>> GetByLotes(string lotes);

        /// <summary>
        /// Synchronous and void, unlike every other member here, so callers cannot await its
        /// completion.
        /// </summary>
        void UpdateIdJob(string idAtividade, int? idJob);

        Task<bool> CheckSyncPendingAtividadeLancamentoOnlineAsync();
    }
}
