/*
 * Declares the service for AtividadeLancamento records. It covers string-keyed CRUD from
 * IBaseService plus full DTO reads, paging, saving, sending batches to an API, and cleanup. Both
 * send methods return a CommandResult that wraps integers. DeleteOldAsync here takes a single DTO
 * list, which makes it an overload of the two-list base version.
 */
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    /// <summary>
    /// GetAllAsync is declared here and also inherited from IGetAllBaseService with the same
    /// signature, so one public implementation satisfies both.
    /// </summary>
    public interface IAtividadeLancamentoService : IBaseService<AtividadeLancamento, string>, IGetAllBaseService<AtividadeLancamento>
    {
        Task<AtividadeLancamentoDTO> GetFullByIdAsync(string id);
        Task<IEnumerable<AtividadeLancamento>> GetAllAsync();
        Task<IEnumerable<AtividadeLancamentoDTO>> GetFullAllAsync(bool onlyHasIdJob = false);
        Task<IEnumerable<AtividadeLancamentoDTO>> GetPagedAsync(int top, int lastId = 0);
        Task SaveAtividadeLancamento(AtividadeLancamentoDTO o);
        Task<CommandResult<IEnumerable<int>>> SendApiOnline(IEnumerable<AtividadeLancamentoDTO> list);
        Task<CommandResult<IEnumerable<int>>> SendApi(IEnumerable<AtividadeLancamentoDTO> list);
        Task DeleteOldAsync(IEnumerable<AtividadeLancamentoDTO> list);
        Task DeleteFullAsync(AtividadeLancamentoDTO model);
        Task<DateTime> ObterMaiorDataAtividadeLotes(string lotes, string idLancamento);
        Task<IEnumerable<AtividadeLancamentoListItemDTO>> GetAllFinishedAsync(bool planejamento = false, bool onlyIsSyncOnline = false);
        Task<bool> VerificaJaExisteAtividade(string lotes, string idLancamento, AtividadePadrao atividadePadrao);
        Task<IEnumerable<AtividadeLancamentoDTO>> GetByLotes(string lotes);
        /// <summary>
        /// UpdateIdJob is the only synchronous member, and its idJob argument is nullable.
        /// </summary>
        void UpdateIdJob(string idAtividade, int? idJob);
        Task<bool> CheckSyncPendingAtividadeLancamentoOnlineAsync();
        Task<bool> CheckAtividadeOnlineAlreadySynced(string atvId);
    }
}
