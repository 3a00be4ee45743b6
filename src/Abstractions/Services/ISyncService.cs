/*
 * Coordinates data synchronization through a full or forced sync, one Task<bool> method per entity
 * kind, and sends of activity launches and production orders that return CommandResult. Progress
 * and the start and end of a sync are exposed as settable EventHandler properties that carry
 * ExtendedSyncEventArgs. State about the last run sits beside them: whether it failed, its
 * timestamp, and the names of the items that failed.
 */
using FENLEVIA.App.Controls;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface ISyncService
    {
        bool? LastSyncFailed { get; set; } //chega a ser mais interessante definir se a ultima sincronizacao falhou do que se possui o ultimo sync, pois o ultimo pode ter sido uma falha
        List<string> FailedAt { get; } //Irá conter o nome dos itens que a ultima sincronização apresentou falha.
        DateTime? LastSynced { get; set; }
        /// <summary>
        /// These three handlers are properties, not events, so any code holding the service can
        /// replace or clear every subscriber at once by assigning to them.
        /// </summary>
        EventHandler<ExtendedSyncEventArgs> ProgressChanged { get; set; }
        EventHandler<ExtendedSyncEventArgs> SyncStarted { get; set; }
        EventHandler<ExtendedSyncEventArgs> SyncEnded { get; set; }

        Task<bool> CheckSyncPendingAtividadeLancamentoOnlineAsync();
        /// <summary>
        /// full defaults to true, while Sync's forceSync defaults to false.
        /// </summary>
        Task FullSyncAsync(bool full = true);
        Task<CommandResult<IEnumerable<int>>> SyncAtividadeLancamentoOnline(AtividadeLancamentoDTO atividadeLancamento);
        Task<bool> SyncAtividadeLancamento();
        Task Sync(bool forceSync = false);
        Task<bool> SyncAlvo();
        Task<bool> SyncAlvoAvaliacao();
        Task<bool> SyncAtividade();
        Task<bool> SyncAtividadeMef();
        Task<bool> SyncAtividadeFuncionario();
        Task<bool> SyncAtividadeGrupo();
        Task<bool> SyncAtividadeGrupoFuncionario();
        Task<bool> SyncAtividadeGrupoMef();
        Task<bool> SyncCicloProdutivo();
        Task<bool> SyncCicloProdutivoProduto();
        Task<bool> SyncDescarteMotivo();
        Task<bool> SyncEmpresa();
        Task<bool> SyncEstagio();
        Task<bool> SyncFuncionario();
        Task<bool> SyncLocalizacao();
        Task<bool> SyncLocalizacaoEspecifica();
        Task<bool> SyncLocalizacaoSub();
        Task<bool> SyncLoteLocalizacao();
        Task<bool> SyncLote();
        Task<bool> SyncMef();
        Task<bool> SyncProduto();
        Task<bool> SyncProdutoComposicao();
        Task<bool> SyncProdutoResultadoColheita();
        Task<bool> SyncSituacao();
        Task<bool> SyncStatus();
        Task<bool> SyncHistorico();
        Task<bool> SyncRequisicoes();
        Task<bool> SyncColunasPersonalizadas();
        Task<bool> TestServerConnectivity();
        Task<bool> SyncConfig();
        Task<bool> SyncProdutoComercial();
        Task<bool> CheckQueueStatus();
        Task<bool> SyncPlanejamento();
        Task<bool> SyncConfigPlanejamento();
        Task<bool> SyncOrdemProducao();
        /// <summary>
        /// tipoAtividade is nullable, and deleteall defaults to false, as in the Populate overload
        /// of IProdutoPorAtividadeService.
        /// </summary>
        Task<bool> SyncProdutoByAtividade(AtividadePadrao? tipoAtividade, bool deleteall = false);
        /// <summary>
        /// SyncOrdemProducao is overloaded: one version takes no arguments and the other syncs a
        /// single order by its integer id.
        /// </summary>
        Task<bool> SyncOrdemProducao(int idOP);
		Task<bool> SyncOrdemProducaoByIdCodigoPedidoCVH(string codigo);

        Task<CommandResult<IEnumerable<OrdemProducaoProdutoDTO>>> SyncSendOrdemProducao(IEnumerable<OrdemProducaoProdutoDTO> ordensProducao);
    }
}
