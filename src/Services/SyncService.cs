/*
 * Keeps a local store in step with a remote API. Local records are uploaded first, then each
 * reference table is pulled from the server and handed to the matching service. FullSyncAsync is
 * the entry point. It checks activity entries already sent through the online path, uploads
 * pending activity entries and LoteHistorico rows, and, when full, runs Sync on a worker thread.
 * Sync walks the download steps in a fixed order and stops at the first that returns false.
 * Progress goes out through ProgressChanged, each run ends in SyncCompleted or
 * SyncCompletedWaitQueue, and the last sync time, failed flag and failed-step labels persist in
 * the settings store across restarts.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ConfigListaExibicao = FENLEVIA.App.Utilities.Helpers.ConfigListaExibicao;

namespace FENLEVIA.App.Services
{
    /// <summary>
    /// Implements ISyncService and ICrash. ICrash is met by LogCrash, which each catch block in the
    /// class calls, so every caught failure is reported before the method returns its false or
    /// error result.
    /// </summary>
    public class SyncService : ISyncService, ICrash
    {
        #region Internal Fields / Properties

        /// <summary>
        /// Settings keys for the three persisted sync outcomes. The matching properties read and
        /// write the store on each access, so the values survive an app restart, and any instance
        /// given the same settings store sees the same values.
        /// </summary>
        private const string LastSyncedKey = "lastSynced";
        private const string LastSyncFailedKey = "lastSyncedFailed";
        private const string FailedAtKey = "syncFailedAt";
        /// <summary>
        /// Injected services. Each download step uses one of them through GetListFromApi and
        /// Populate. The upload steps use GetFullAllAsync, SendApi and DeleteOldAsync on the
        /// activity-entry and LoteHistorico services.
        /// </summary>
        private readonly IDatabaseService _databaseService;
        private readonly IDeviceActionService _deviceActionService;
        private readonly IAlvoService _alvoService;
        private readonly IAlvoAvaliacaoService _alvoAvaliacaoService;
        private readonly IApiService _apiService;
        private readonly IAtividadeService _atividadeService;
        private readonly IAtividadeFuncionarioService _atividadeFuncionarioService;
        private readonly IAtividadeGrupoService _atividadeGrupoService;
        private readonly IAtividadeGrupoFuncionarioService _atividadeGrupoFuncionarioService;
        private readonly IAtividadeGrupoMefService _atividadeGrupoMefService;
        private readonly IAtividadeLancamentoService _atividadeLancamentoService;
        private readonly IAtividadeLancamentoFuncionarioService _atividadeLancamentoFuncionarioService;
        private readonly IAtividadeLancamentoLocalizacaoService _atividadeLancamentoLocalizacaoService;
        private readonly IAtividadeLancamentoLoteService _atividadeLancamentoLoteService;
        private readonly IAtividadeLancamentoMefService _atividadeLancamentoMefService;
        private readonly IAtividadeLancamentoProdutoService _atividadeLancamentoProdutoService;
        private readonly IAtividadeMefService _atividadeMefService;
        private readonly IAuthService _authService;
        private readonly ICicloProdutivoService _cicloProdutivoService;
        private readonly ICicloProdutivoProdutoService _cicloProdutivoProdutoService;
        private readonly IDescarteMotivoService _descarteMotivoService;
        private readonly IEmpresaService _empresaService;
        private readonly IEstagioService _estagioService;
        private readonly IFuncionarioService _funcionarioService;
        private readonly IServiceLocalizacao _serviceLocalizacao;
        private readonly ILocalizacaoEspecificaService _localizacaoEspecificaService;
        private readonly ILocalizacaoSubService _localizacaoSubService;
        private readonly ILoteService _loteService;
        private readonly ILoteLocalizacaoService _loteLocalizacaoService;
        private readonly IMefService _mefService;
        private readonly IProdutoService _produtoService;
        private readonly IProdutoPorAtividadeService _produtoPorAtividadeService;
        private readonly IProdutoComposicaoService _produtoComposicaoService;
        private readonly IProdutoResultadoColheitaService _produtoResultadoColheitaService;
        private readonly ISituacaoService _situacaoService;
        private readonly IStatusService _statusService;
        private readonly IDeviceInfoService _deviceInfoService;
        private readonly ILogService _logService;
        private readonly IPlanejamentoService _planejamentoService;
        private readonly ILoteHistoricoService _loteHistoricoService;
        private readonly IRequisicaoService _requisicaoService;
        private readonly IColunasPersonalizadasService _colunasPersonalizadasService;
        private readonly IConfigService _configService;
        private readonly IAppInfoService _appInfoService;
        private readonly IOrdemProducaoService _ordemProducaoService;
        private readonly IProdutoComercialService _produtoComercialService;

        /// <summary>
        /// Key-value store behind LastSynced, LastSyncFailed and FailedAt, and the target of the
        /// three config steps. CheckQueueStatus also reads the connection string from it.
        /// </summary>
        private readonly Plugin.Settings.Abstractions.ISettings _settings;
        /// <summary>
        /// In-memory copies of the persisted outcome values. The LastSynced getter overwrites its
        /// copy on every read. The LastSyncFailed and FailedAt getters overwrite theirs only when a
        /// non-blank setting exists, and otherwise return the copy unchanged.
        /// </summary>
        private DateTime? _lastSynced;
        private bool? _lastSyncFailed;
        private List<string> _failedAt;
        #endregion

        #region Public Fields / Properties

        /// <summary>
        /// Raised before and after each step through OnProgressChanged, with the step label,
        /// whether the step is finished and whether it succeeded. These are delegate-typed
        /// properties rather than events, so a plain assignment replaces any handler set earlier.
        /// </summary>
        public EventHandler<ExtendedSyncEventArgs> ProgressChanged { get; set; }

        public EventHandler<ExtendedSyncEventArgs> SyncStarted { get; set; }

        /// <summary>
        /// Raised once when a run ends, by SyncCompleted or SyncCompletedWaitQueue, always with
        /// completed set to true and the label of the failing step when there is one.
        /// </summary>
        public EventHandler<ExtendedSyncEventArgs> SyncEnded { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Only stores the injected collaborators. The one step with an effect beyond field
        /// assignment is the final FailedAt assignment.
        /// </summary>
        public SyncService(Plugin.Settings.Abstractions.ISettings settings, IAlvoService alvoService, IAlvoAvaliacaoService alvoAvaliacaoService,
                                    IAtividadeService atividadeService, IAtividadeMefService atividadeMefService, IAtividadeFuncionarioService atividadeFuncionarioService,
                                    IAtividadeGrupoService atividadeGrupoService, IAtividadeGrupoFuncionarioService atividadeGrupoFuncionarioService, IAtividadeGrupoMefService atividadeGrupoMefService, IAtividadeLancamentoService atividadeLancamentoService,
                                    IAtividadeLancamentoFuncionarioService atividadeLancamentoFuncionarioService, IAtividadeLancamentoLocalizacaoService atividadeLancamentoLocalizacaoService, IAtividadeLancamentoLoteService atividadeLancamentoLoteService,
                                    IAtividadeLancamentoMefService atividadeLancamentoMefService, IAtividadeLancamentoProdutoService atividadeLancamentoProdutoService, ICicloProdutivoService cicloProdutivoService,
                                    ICicloProdutivoProdutoService cicloProdutivoProdutoService,
                                    IDescarteMotivoService descarteMotivoService, IEmpresaService empresaService, IEstagioService estagioService, IFuncionarioService funcionarioService,
                                    IServiceLocalizacao serviceLocalizacao, ILocalizacaoEspecificaService localizacaoEspecificaService, ILocalizacaoSubService localizacaoSubService, ILoteService loteService, ILoteLocalizacaoService loteLocalizacaoService,
                                    IMefService mefService, IProdutoService produtoService, IProdutoComposicaoService produtoComposicaoService, IProdutoResultadoColheitaService produtoResultadoColheitaService,
                                    ISituacaoService situacaoService, IStatusService statusService, IAuthService authService, IApiService apiService, IDatabaseService databaseService, IDeviceActionService deviceActionService,
                                    IProdutoPorAtividadeService produtoPorAtividadeService,
                                    IDeviceInfoService deviceInfoService,
                                    ILogService logService, IPlanejamentoService planejamentoService, ILoteHistoricoService loteHistoricoService, IRequisicaoService requisicaoService,
                                    IColunasPersonalizadasService colunasPersonalizadasService, IConfigService configService,
                                    IAppInfoService appInfoService, IOrdemProducaoService ordemProducaoService, IProdutoComercialService produtoComercialService)
        {
            _deviceInfoService = deviceInfoService;
            _settings = settings;
            _alvoService = alvoService;
            _alvoAvaliacaoService = alvoAvaliacaoService;
            _atividadeService = atividadeService;
            _atividadeMefService = atividadeMefService;
            _atividadeFuncionarioService = atividadeFuncionarioService;
            _atividadeGrupoService = atividadeGrupoService;
            _atividadeGrupoFuncionarioService = atividadeGrupoFuncionarioService;
            _atividadeGrupoMefService = atividadeGrupoMefService;
            _cicloProdutivoService = cicloProdutivoService;
            _cicloProdutivoProdutoService = cicloProdutivoProdutoService;
            _descarteMotivoService = descarteMotivoService;
            _empresaService = empresaService;
            _estagioService = estagioService;
            _funcionarioService = funcionarioService;
            _serviceLocalizacao = serviceLocalizacao;
            _localizacaoEspecificaService = localizacaoEspecificaService;
            _localizacaoSubService = localizacaoSubService;
            _loteService = loteService;
            _loteLocalizacaoService = loteLocalizacaoService;
            _mefService = mefService;
            _produtoService = produtoService;
            _produtoComposicaoService = produtoComposicaoService;
            _produtoResultadoColheitaService = produtoResultadoColheitaService;
            _situacaoService = situacaoService;
            _statusService = statusService;
            _authService = authService;
            _apiService = apiService;
            _databaseService = databaseService;
            _deviceActionService = deviceActionService;
            _produtoPorAtividadeService = produtoPorAtividadeService;
            _logService = logService;
            _planejamentoService = planejamentoService;
            _loteHistoricoService = loteHistoricoService;
            _requisicaoService = requisicaoService;
            _ordemProducaoService = ordemProducaoService;
            _produtoComercialService = produtoComercialService;
            _atividadeLancamentoService = atividadeLancamentoService;
            _atividadeLancamentoFuncionarioService = atividadeLancamentoFuncionarioService;
            _atividadeLancamentoLoteService = atividadeLancamentoLoteService;
            _atividadeLancamentoLocalizacaoService = atividadeLancamentoLocalizacaoService;
            _atividadeLancamentoMefService = atividadeLancamentoMefService;
            _atividadeLancamentoProdutoService = atividadeLancamentoProdutoService;
            _colunasPersonalizadasService = colunasPersonalizadasService;
            _configService = configService;
            _appInfoService = appInfoService;
            // Goes through the FailedAt setter, so it writes an empty JSON array to settings. Each
            // time a SyncService is built, the failed-step list left from an earlier run is wiped.
            FailedAt = new List<string>();
        }

        #endregion

        #region Handle progress

        /// <summary>
        /// Set true only at the start of FullSyncAsync, and cleared by SyncCompleted and
        /// SyncCompletedWaitQueue. Calling Sync directly never sets it, though the SyncCompleted
        /// call at the end of Sync still clears it.
        /// </summary>
        public bool SyncInProgress { get; private set; }

        /// <summary>
        /// Callers pass completed false before a step starts and true after it ends. success keeps
        /// its default of true except when a completion method reports a failed step.
        /// </summary>
        private void OnProgressChanged(bool completed, string item, bool success = true)
        {
            ProgressChanged?.Invoke(this, new ExtendedSyncEventArgs(completed, item, success));
        }

        #endregion

        #region Save last synced

        /// <summary>
        /// Labels of the steps that failed, stored as a JSON array in settings. The getter
        /// deserializes a fresh list on every read, so adding to the returned list changes nothing
        /// stored. Callers must assign a new list, as SyncCompleted does with a copy plus the new
        /// label.
        /// </summary>
        public List<string> FailedAt
        {
            get
            {
                var toReturn = _settings.GetValueOrDefault(FailedAtKey,
                    string.Empty);

                // A missing or blank setting makes the getter return the cached field instead,
                // which is null after null was last assigned.
                if (!string.IsNullOrWhiteSpace(toReturn))
                {
                    _failedAt =
                        Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(toReturn);
                }

                return _failedAt;
            }

            set
            {
                // Null removes the key rather than storing a JSON null. For example, a list
                // holding A and B is stored as the JSON text of a two-element string array.
                if (value != null)
                {
                    _settings.AddOrUpdateValue(FailedAtKey,
                        Newtonsoft.Json.JsonConvert.SerializeObject(value));
                }
                else
                {
                    _settings.Remove(FailedAtKey);
                }

                _failedAt = value;
            }
        }

        /// <summary>
        /// Tri-state flag kept in settings as text. A value is stored through bool.ToString as True
        /// or False, which Convert.ToBoolean parses back. Null removes the key, after which the
        /// getter falls back to the cached field.
        /// </summary>
        public bool? LastSyncFailed
        {
            get
            {
                var toReturn = _settings.GetValueOrDefault(LastSyncFailedKey,
                    string.Empty);

                if (!string.IsNullOrWhiteSpace(toReturn))
                {
                    _lastSyncFailed = Convert.ToBoolean(toReturn);
                }

                return _lastSyncFailed;
            }

            set
            {
                if (value.HasValue)
                {
                    _settings.AddOrUpdateValue(LastSyncFailedKey, value.ToString());
                }
                else
                {
                    _settings.Remove(LastSyncFailedKey);
                }

                _lastSyncFailed = value;
            }
        }

        /// <summary>
        /// Time of the last finished full sync. The getter always yields a value: with no stored
        /// entry it returns the fixed early date written in the call. So after null is assigned and
        /// the key removed, readers see that early date rather than null.
        /// </summary>
        public DateTime? LastSynced
        {
            get
            {
                var toReturn = _settings.GetValueOrDefault(LastSyncedKey,
                    new DateTime(1900, 1, 1, 0, 0, 1));
                _lastSynced = Convert.ToDateTime(toReturn);
                return _lastSynced;
            }

            set
            {
                if (value.HasValue)
                {
                    // HasValue has already been checked, so Convert.ToDateTime only unwraps the
                    // nullable into the DateTime that the settings store keeps.
                    _settings.AddOrUpdateValue(LastSyncedKey, Convert.ToDateTime(value));
                }
                else
                {
                    _settings.Remove(LastSyncedKey);
                }

                _lastSynced = value;
            }
        }

        #endregion

        #region Sync methods
        /// <summary>
        /// Handles activity entries already sent through the online path. When the service reports
        /// any pending online entry, it loads them and asks SyncOnline.CheckStatus about each job
        /// id. It returns true only when no entry was flagged, and false on the first flagged entry
        /// or on any exception. FullSyncAsync aborts the whole run when this returns false.
        /// </summary>
        public async Task<bool> CheckSyncPendingAtividadeLancamentoOnlineAsync()
        {
            // With nothing pending online, the method returns true without loading or checking
            // anything.
            if (await _atividadeLancamentoService.CheckSyncPendingAtividadeLancamentoOnlineAsync())
            {
                try
                {
                    IEnumerable<AtividadeLancamentoDTO> atividadeLancamentoIdJobs;

                    try
                    {
                        // The flag true asks for the list whose IdJob values are checked below. A
                        // load failure is logged with its own label and ends the check with false.
                        atividadeLancamentoIdJobs = await _atividadeLancamentoService.GetFullAllAsync(true);
                    }
                    catch (Exception ex)
                    {
                        LogCrash(ex, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} (carregar lista de lançamentos com idjob)");
                        return await Task.FromResult(false);
                    }

                    if (atividadeLancamentoIdJobs != null && atividadeLancamentoIdJobs.Any())
                    {
                        foreach (var atv in atividadeLancamentoIdJobs)
                        {
                            // success starts true and only the callbacks can clear it. If
                            // CheckStatus invokes none of them, the entry counts as fine and the
                            // loop moves on.
                            var success = true;
                            // Of the nine callback slots, two are null. The fifth deletes the
                            // local copy of the entry and leaves success true, and each of the
                            // others sets success false. For example, with entries A and B, A
                            // reaching the fifth callback is removed locally; B reaching the
                            // second makes the method return false. IdJob.Value throws when an
                            // entry has no job id, and the outer catch turns that into false.
                            await SyncOnline.CheckStatus(atv.IdJob.Value,
                                s =>
                                {
                                    success = false;
                                },
                                s =>
                                {
                                    success = false;
                                },
                                s =>
                                {
                                    success = false;
                                },
                                s =>
                                {
                                    success = false;
                                },
                                s =>
                                {
                                    _atividadeLancamentoService.DeleteFullAsync(atv);
                                },
                                s =>
                                {
                                    success = false;
                                },
                                null,
                                s =>
                                {
                                    success = false;
                                },
                                null);
                            // Stops at the first flagged entry, so entries after it are not
                            // checked in this run.
                            if (!success)
                            {
                                return await Task.FromResult(false);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return await Task.FromResult(false);
                }
            }

            return await Task.FromResult(true);
        }


        /// <summary>
        /// Top-level run. Online entries are checked first, then pending activity entries and
        /// LoteHistorico rows are uploaded. The download phase starts only after both uploads
        /// succeed, so local records reach the server before any table is repopulated from it. With
        /// full false the run stops after the uploads.
        /// </summary>
        public async Task FullSyncAsync(bool full = true)
        {
            SyncInProgress = true;
            // Marked failed up front. The flag stays true in settings until a completion method
            // writes the real outcome, so a run cut off midway reads as failed on the next start.
            LastSyncFailed = true;
            /// SINCRONIZAR LANÇAMENTOS PENDENTES ONLINE
            OnProgressChanged(false, AppResources.SyncLancamentoAtividadeOnline);
            // A failure here passes syncAtividadeOnlineFailed true through to SyncEnded. Because
            // full is true, it also removes LastSynced and appends this step's label to FailedAt.
            if (!await CheckSyncPendingAtividadeLancamentoOnlineAsync())
            {
                SyncCompleted(false, AppResources.SyncLancamentoAtividadeOnline, true, true);
                return;
            }
            OnProgressChanged(true, AppResources.SyncLancamentoAtividadeOnline);

            /// SINCRONIZAR LANÇAMENTOS DE ATIVIDADE
            OnProgressChanged(false, AppResources.SyncLancamentoAtividade);
            // A false result skips the whole block and reaches the SyncCompleted call at the end,
            // labelled with the activity-entry step.
            if (await SyncAtividadeLancamento())
            {
                OnProgressChanged(true, AppResources.SyncLancamentoAtividade);
                /// SINCRONIZAR HISTÓRICOS
                OnProgressChanged(false, AppResources.SyncHistoricoLote);
                // The LoteHistorico upload runs only after the activity entries were sent and
                // deleted locally. A failure ends the run with this step's label.
                if (!await SyncHistorico())
                {
                    SyncCompleted(false, AppResources.SyncHistoricoLote);
                    return;
                }

                OnProgressChanged(true, AppResources.SyncHistoricoLote);
                /// PARA A SINCRONIZAÇÃO AQUI PARA DAR UM RESPIRO
                if (!full)
                {
                    // Light run: success with no item and full false. LastSyncFailed becomes false
                    // and FailedAt is untouched, while LastSynced keeps its old value, so
                    // NeedsToSyncAsync still measures from the last full run.
                    SyncCompleted(true, null, false);
                    return;
                }

                /// SINCRONIZAÇÃO COMPLETA :
                ///   - SINCRONIZAR PARAMETROS CARREGADOS NO INÍCIO DA APLICAÇÃO
                ///   - PRODUTOS
                ///   - LOTES
                ///   - LOCALIZAÇÕES EX.: CANTEIROS, REFEIÇÕES, ETC
                ///   - TAREFAS EX.: PRODUTOS APLICADOS, COLHEITAS, ETC
                ///   - ATIVIDADE
                ///   - ATIVIDADE MEF
                ///   - ATIVIDADE FUNCIONÁRIO
                ///   - ATIVIDADE GRUPO
                ///   - ATIVIDADE GRUPO MEF
                ///   - ATIVIDADE GRUPO FUNCIONÁRIO
                ///   - ALVO
                ///   - CICLO PRODUTIVO
                ///   - CICLO PRODUTIVO PRODUTO
                ///   - DESCARTE MOTIVO
                ///   - EMPRESA
                ///   - ESTÁGIO
                ///   - FUNCIONÁRIO
                ///   - LOCALIZAÇÃO
                ///   - LOCALIZAÇÃO SUB
                ///   - MEF
                ///   - PRODUTO
                ///   - PRODUTO COMPOSIÇÃO
                ///   - PRODUTO RESULTADO COLHEITA
                ///   - SITUAÇÃO
                ///   - STATUS
                ///   - PLANEJAMENTO
                ///   - REQUISIÇÕES
                ///   - COLUNAS PERSONALIZADAS
                await Task.Run(() => { return Sync(); });
                // Sync is awaited through the task-returning Task.Run overload, which unwraps the
                // inner task. This line therefore runs only after Sync has returned, whether Sync
                // ended in success or failure. Sync reports its own outcome through SyncCompleted.
                ConfigListaExibicao.Init();
                return;
            }
            // Reached only when SyncAtividadeLancamento returned false. The download phase is
            // skipped, and LastSynced is removed because full defaults to true.
            SyncCompleted(false, AppResources.SyncLancamentoAtividade);
            return;
        }

        /// <summary>
        /// Prefixes a note with who sent it and from where. The result holds the
        /// LancamentoRealizado text, a space, BaseOS and Model, and a line break. Then come the
        /// Funcionario text with the user name and email in parentheses, a line break, Version with
        /// the app version, a line break, and the original note. Applying it twice to the same note
        /// adds the prefix twice.
        /// </summary>
        private string GetAtividadeLancamentoObservacao(string observacao)
        {
            StringBuilder sbObservacao = new StringBuilder();
            sbObservacao.Append($"{AppResources.LancamentoRealizado} ");
            // The device details are optional. If reading them throws, the error is logged and the
            // note is built without that line and without its line break.
            try
            {
                string deviceModel = $"{_deviceInfoService.BaseOS} {_deviceInfoService.Model}";
                sbObservacao.Append(deviceModel);
                sbObservacao.AppendLine();
            }
            catch (Exception ex)
            {
                LogCrash(ex, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} (ajustar observação)");
            }

            sbObservacao.Append($"{AppResources.Funcionario} {_authService.UserName} ({_authService.UserEmail})");
            sbObservacao.AppendLine();
            sbObservacao.Append($"{AppResources.Version}: {_appInfoService.Version}");
            sbObservacao.AppendLine();
            // A null note appends nothing, so the result then ends with the line break after the
            // version.
            sbObservacao.Append(observacao);

            return sbObservacao.ToString();
        }

        /// <summary>
        /// Sends one entry at once through SendApiOnline instead of waiting for a full run.
        /// Observacao is rewritten on the caller's object before sending, so the object keeps the
        /// prefixed note even when the send fails. Exceptions come back as an invalid result
        /// carrying the exception message rather than being thrown.
        /// </summary>
        public async Task<CommandResult<IEnumerable<int>>> SyncAtividadeLancamentoOnline(AtividadeLancamentoDTO atividadeLancamento)
        {
            try
            {
                atividadeLancamento.Observacao = GetAtividadeLancamentoObservacao(atividadeLancamento.Observacao);

                // Wrapped in a one-item list because SendApiOnline receives a list of entries.
                List<AtividadeLancamentoDTO> lancamentos = new List<AtividadeLancamentoDTO>
                {
                    atividadeLancamento
                };
                return await _atividadeLancamentoService.SendApiOnline(lancamentos);
            }
            catch (Exception e)
            {
                LogCrash(e, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new CommandResult<IEnumerable<int>>(new[]
                {
                    e.Message
                });
            }
        }

        /// <summary>
        /// Uploads every pending activity entry in a single call and deletes them locally only
        /// after the server accepts them. Returns true when there is nothing to send. Returns false
        /// on a load, send or delete failure, each of which is logged.
        /// </summary>
        public async Task<bool> SyncAtividadeLancamento()
        {
            try
            {
                // Carrega a lista de lançamentos de atividade ainda não transmitidas 
                IEnumerable<AtividadeLancamentoDTO> atividadeLancamentos;

                try
                {
                    atividadeLancamentos = await _atividadeLancamentoService.GetFullAllAsync();
                }
                catch (Exception ex)
                {
                    LogCrash(ex, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} (carregar lista de lançamentos)");
                    return false;
                }

                if (atividadeLancamentos != null && atividadeLancamentos.Any())
                {
                    foreach (AtividadeLancamentoDTO atividadeLancamento in atividadeLancamentos)
                    {
                        // Each loaded entry gets the sender prefix on its note just before the
                        // batch is sent.
                        atividadeLancamento.Observacao = GetAtividadeLancamentoObservacao(atividadeLancamento.Observacao);
                    }

                    // An invalid result becomes an exception carrying its first error, so it is
                    // logged by the same outer catch as the other failures. With no errors listed,
                    // FirstOrDefault gives null and the exception gets the default message.
                    CommandResult<IEnumerable<int>> validationResult = await _atividadeLancamentoService.SendApi(atividadeLancamentos);
                    if (!validationResult.IsValid)
                    {
                        throw new Exception(validationResult.Errors.FirstOrDefault());
                    }

                    // Deleting only after a valid send keeps the entries for the next run when the
                    // send fails. DeleteOldAsync receives the same list that was sent.
                    await _atividadeLancamentoService.DeleteOldAsync(atividadeLancamentos);
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Download phase. Each step is announced with OnProgressChanged before and after it runs.
        /// The first step to return false ends the run through SyncCompleted with that step's
        /// label, which removes LastSynced and appends the label to FailedAt. Finishing every step
        /// calls SyncCompleted(true), which stamps LastSynced with the current local time.
        /// </summary>
        public async Task Sync(bool forceSync = false)
        {

            OnProgressChanged(false, AppResources.SyncConfig);
            // The three config steps share the SyncConfig label. When one of them fails, FailedAt
            // and SyncEnded cannot tell which one it was.
            if (!await SyncConfig())
            {
                SyncCompleted(false, AppResources.SyncConfig);
                return;
            }
            if (!await SyncConfigPlanejamento())
            {
                SyncCompleted(false, AppResources.SyncConfig);
                return;
            }
            if (!await SyncConfigSituacaoStatusEstoque())
            {
                SyncCompleted(false, AppResources.SyncConfig);
                return;
            }
            OnProgressChanged(true, AppResources.SyncConfig);

            // Each following block repeats the same shape: announce, run the step, stop with that
            // step's label on false, then announce completion.
            OnProgressChanged(false, AppResources.SyncAlvo);
            if (!await SyncAlvo())
            {
                SyncCompleted(false, AppResources.SyncAlvo);
                return;
            }
            OnProgressChanged(true, AppResources.SyncAlvo);

            OnProgressChanged(false, AppResources.SyncAlvoAvaliacao);
            if (!await SyncAlvoAvaliacao())
            {
                SyncCompleted(false, AppResources.SyncAlvoAvaliacao);
                return;
            }
            OnProgressChanged(true, AppResources.SyncAlvoAvaliacao);

            OnProgressChanged(false, AppResources.SyncAtividade);
            if (!await SyncAtividade())
            {
                SyncCompleted(false, AppResources.SyncAtividade);
                return;
            }
            OnProgressChanged(true, AppResources.SyncAtividade);

            OnProgressChanged(false, AppResources.SyncAtividadeMef);
            if (!await SyncAtividadeMef())
            {
                SyncCompleted(false, AppResources.SyncAtividadeMef);
                return;
            }
            OnProgressChanged(true, AppResources.SyncAtividadeMef);

            OnProgressChanged(false, AppResources.SyncAtividadeFuncionario);
            if (!await SyncAtividadeFuncionario())
            {
                SyncCompleted(false, AppResources.SyncAtividadeFuncionario);
                return;
            }
            OnProgressChanged(true, AppResources.SyncAtividadeFuncionario);

            OnProgressChanged(false, AppResources.SyncAtividadeGrupo);
            if (!await SyncAtividadeGrupo())
            {
                SyncCompleted(false, AppResources.SyncAtividadeGrupo);
                return;
            }
            OnProgressChanged(true, AppResources.SyncAtividadeGrupo);

            OnProgressChanged(false, AppResources.SyncAtividadeGrupoFuncionario);
            if (!await SyncAtividadeGrupoFuncionario())
            {
                SyncCompleted(false, AppResources.SyncAtividadeGrupoFuncionario);
                return;
            }
            OnProgressChanged(true, AppResources.SyncAtividadeGrupoFuncionario);

            OnProgressChanged(false, AppResources.SyncAtividadeGrupoFuncionarioMef);
            if (!await SyncAtividadeGrupoMef())
            {
                SyncCompleted(false, AppResources.SyncAtividadeGrupoFuncionarioMef);
                return;
            }
            OnProgressChanged(true, AppResources.SyncAtividadeGrupoFuncionarioMef);

            OnProgressChanged(false, AppResources.SyncCicloProdutivo);
            if (!await SyncCicloProdutivo())
            {
                SyncCompleted(false, AppResources.SyncCicloProdutivo);
                return;
            }
            OnProgressChanged(true, AppResources.SyncCicloProdutivo);

            OnProgressChanged(false, AppResources.SyncCicloProdutivoProduto);
            if (!await SyncCicloProdutivoProduto())
            {
                SyncCompleted(false, AppResources.SyncCicloProdutivoProduto);
                return;
            }
            OnProgressChanged(true, AppResources.SyncCicloProdutivoProduto);

            OnProgressChanged(false, AppResources.SyncEstagio);
            if (!await SyncEstagio())
            {
                SyncCompleted(false, AppResources.SyncEstagio);
                return;
            }
            OnProgressChanged(true, AppResources.SyncEstagio);

            OnProgressChanged(false, AppResources.SyncDescarteMotivo);
            if (!await SyncDescarteMotivo())
            {
                SyncCompleted(false, AppResources.SyncDescarteMotivo);
                return;
            }
            OnProgressChanged(true, AppResources.SyncDescarteMotivo);

            OnProgressChanged(false, AppResources.SyncEmpresa);
            if (!await SyncEmpresa())
            {
                SyncCompleted(false, AppResources.SyncEmpresa);
                return;
            }
            OnProgressChanged(true, AppResources.SyncEmpresa);

            OnProgressChanged(false, AppResources.SyncFuncionario);
            if (!await SyncFuncionario())
            {
                SyncCompleted(false, AppResources.SyncFuncionario);
                return;
            }
            OnProgressChanged(true, AppResources.SyncFuncionario);

            OnProgressChanged(false, AppResources.SyncMef);
            if (!await SyncMef())
            {
                SyncCompleted(false, AppResources.SyncMef);
                return;
            }
            OnProgressChanged(true, AppResources.SyncMef);

            OnProgressChanged(false, AppResources.SyncSituacao);
            if (!await SyncSituacao())
            {
                SyncCompleted(false, AppResources.SyncSituacao);
                return;
            }
            OnProgressChanged(true, AppResources.SyncSituacao);

            OnProgressChanged(false, AppResources.SyncStatus);
            if (!await SyncStatus())
            {
                SyncCompleted(false, AppResources.SyncStatus);
                return;
            }
            OnProgressChanged(true, AppResources.SyncStatus);

            OnProgressChanged(false, AppResources.SyncLocalizacao);
            if (!await SyncLocalizacao())
            {
                SyncCompleted(false, AppResources.SyncLocalizacao);
                return;
            }
            OnProgressChanged(true, AppResources.SyncLocalizacao);

            OnProgressChanged(false, AppResources.SyncLocalizacaoSub);
            if (!await SyncLocalizacaoSub())
            {
                SyncCompleted(false, AppResources.SyncLocalizacaoSub);
                return;
            }
            OnProgressChanged(true, AppResources.SyncLocalizacaoSub);

            OnProgressChanged(false, AppResources.SyncLocalizacaoEspecifica);
            if (!await SyncLocalizacaoEspecifica())
            {
                SyncCompleted(false, AppResources.SyncLocalizacaoEspecifica);
                return;
            }
            OnProgressChanged(true, AppResources.SyncLocalizacaoEspecifica);

            OnProgressChanged(false, AppResources.SyncProduto);
            if (!await SyncProduto())
            {
                SyncCompleted(false, AppResources.SyncProduto);
                return;
            }
            OnProgressChanged(true, AppResources.SyncProduto);

            OnProgressChanged(false, AppResources.SyncProdutoComposicao);
            if (!await SyncProdutoComposicao())
            {
                SyncCompleted(false, AppResources.SyncProdutoComposicao);
                return;
            }
            OnProgressChanged(true, AppResources.SyncProdutoComposicao);

            OnProgressChanged(false, AppResources.SyncProdutoAtividadePlantio);
            // Only the first of the five product-per-activity calls passes deleteall true. The
            // later calls keep the default of false, including the one with null, which is
            // reported under the planning label.
            if (!await SyncProdutoByAtividade(AtividadePadrao.Plantio, true))
            {
                SyncCompleted(false, AppResources.SyncProdutoAtividadePlantio);
                return;
            }
            OnProgressChanged(true, AppResources.SyncProdutoAtividadePlantio);

            OnProgressChanged(false, AppResources.SyncProdutoAtividadeDescarte);
            if (!await SyncProdutoByAtividade(AtividadePadrao.Descarte))
            {
                SyncCompleted(false, AppResources.SyncProdutoAtividadeDescarte);
                return;
            }
            OnProgressChanged(true, AppResources.SyncProdutoAtividadeDescarte);

            OnProgressChanged(false, AppResources.SyncProdutoAtividadeEstagio);
            if (!await SyncProdutoByAtividade(AtividadePadrao.AlteracaoEstagio))
            {
                SyncCompleted(false, AppResources.SyncProdutoAtividadeEstagio);
                return;
            }
            OnProgressChanged(true, AppResources.SyncProdutoAtividadeEstagio);

            OnProgressChanged(false, AppResources.SyncProdutoAtividadePersonalizada);
            if (!await SyncProdutoByAtividade(AtividadePadrao.Normal))
            {
                SyncCompleted(false, AppResources.SyncProdutoAtividadePersonalizada);
                return;
            }
            OnProgressChanged(true, AppResources.SyncProdutoAtividadePersonalizada);

            OnProgressChanged(false, AppResources.SyncProdutoAtividadePlanejamentos);
            if (!await SyncProdutoByAtividade(null))
            {
                SyncCompleted(false, AppResources.SyncProdutoAtividadePlanejamentos);
                return;
            }
            OnProgressChanged(true, AppResources.SyncProdutoAtividadePlanejamentos);

            OnProgressChanged(false, AppResources.SyncProdutoColheita);
            if (!await SyncProdutoResultadoColheita())
            {
                SyncCompleted(false, AppResources.SyncProdutoColheita);
                return;
            }
            OnProgressChanged(true, AppResources.SyncProdutoColheita);

            // The ProdutoComercial step and the OrdemProducao step run only when
            // Settings.ExpedicaoSync is set at the moment each check is reached. Otherwise they
            // are skipped without any progress report.
            if (Settings.ExpedicaoSync)
            {
                OnProgressChanged(false, AppResources.SyncProdutoComercial);
                if (!await SyncProdutoComercial())
                {
                    SyncCompleted(false, AppResources.SyncProdutoComercial);
                    return;
                }
                OnProgressChanged(true, AppResources.SyncProdutoComercial);
            }


            OnProgressChanged(false, AppResources.SyncPlanejamento);
            if (!await SyncPlanejamento())
            {
                SyncCompleted(false, AppResources.SyncPlanejamento);
                return;
            }
            OnProgressChanged(true, AppResources.SyncPlanejamento);

            OnProgressChanged(false, AppResources.SyncRequisicoes);
            if (!await SyncRequisicoes())
            {
                SyncCompleted(false, AppResources.SyncRequisicoes);
                return;
            }
            OnProgressChanged(true, AppResources.SyncRequisicoes);

            if (Settings.ExpedicaoSync)
            {
                OnProgressChanged(false, AppResources.SyncOrdemProducao);
                if (!await SyncOrdemProducao())
                {
                    SyncCompleted(false, AppResources.SyncOrdemProducao);
                    return;
                }
                OnProgressChanged(true, AppResources.SyncOrdemProducao);
            }

            OnProgressChanged(false, AppResources.SyncColunasPersonalizadas);
            if (!await SyncColunasPersonalizadas())
            {
                SyncCompleted(false, AppResources.SyncColunasPersonalizadas);
                return;
            }
            OnProgressChanged(true, AppResources.SyncColunasPersonalizadas);

            // Lote and LoteLocalizacao are fetched last, after every other table in the sequence.
            OnProgressChanged(false, AppResources.SyncLote);
            if (!await SyncLote())
            {
                SyncCompleted(false, AppResources.SyncLote);
                return;
            }
            OnProgressChanged(true, AppResources.SyncLote);

            OnProgressChanged(false, AppResources.SyncLocalizacaoLote);
            if (!await SyncLoteLocalizacao())
            {
                SyncCompleted(false, AppResources.SyncLocalizacaoLote);
                return;
            }
            OnProgressChanged(true, AppResources.SyncLocalizacaoLote);

            // No item is passed, so FailedAt keeps whatever labels it already held. LastSyncFailed
            // becomes false and LastSynced gets the current local time.
            SyncCompleted(true);
        }

        /// <summary>
        /// Pattern shared by most download steps. The list is fetched from the API, and a null or
        /// empty list returns true early without calling Populate, so local rows for this table are
        /// left as they were. Otherwise the list goes to Populate. A SQLiteException from Populate
        /// and any exception from the fetch are both logged and give false, which makes Sync stop.
        /// </summary>
        public async Task<bool> SyncAlvo()
        {
            try
            {
                IEnumerable<FENLEVIA.App.Models.Data.Alvo> alvosApi = await _alvoService.GetListFromApi();

                try
                {
                    if (alvosApi == null || !alvosApi.Any()) return true;
                    await _alvoService.Populate(alvosApi);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same fetch, empty check and Populate sequence as SyncAlvo, applied to AlvoAvaliacao
        /// rows.
        /// </summary>
        public async Task<bool> SyncAlvoAvaliacao()
        {
            try
            {
                IEnumerable<FENLEVIA.App.Models.Data.AlvoAvaliacao> alvosAvaliacoesApi =
                    await _alvoAvaliacaoService.GetListFromApi();

                try
                {
                    if (alvosAvaliacoesApi == null || !alvosAvaliacoesApi.Any()) return true;
                    await _alvoAvaliacaoService.Populate(alvosAvaliacoesApi);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike SyncAlvo there is no empty check. The fetched list goes to Populate as it is,
        /// even when null or empty, so whatever Populate does with such a list decides the result
        /// of this step.
        /// </summary>
        public async Task<bool> SyncAtividade()
        {
            try
            {
                IEnumerable<FENLEVIA.App.Models.Data.Atividade> atividadesDb =
                    await _atividadeService.GetListFromApi();

                try
                {
                    await _atividadeService.Populate(atividadesDb);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The inner catch logs a SQLiteException and rethrows it, so the outer catch logs the same
        /// exception a second time before returning false. The boolean result matches the other
        /// steps.
        /// </summary>
        public async Task<bool> SyncAtividadeMef()
        {
            try
            {
                IEnumerable<AtividadeMef> atividadesMef = await _atividadeMefService.GetListFromApi();

                try
                {
                    if (atividadesMef == null || !atividadesMef.Any()) return true;
                    await _atividadeMefService.Populate(atividadesMef);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    throw;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fetches and populates through the same service. A null or empty list ends the step with
        /// true.
        /// </summary>
        public async Task<bool> SyncAtividadeFuncionario()
        {
            try
            {
                var atividadeLancamentoFuncionario = await _atividadeFuncionarioService.GetListFromApi();

                try
                {
                    if (atividadeLancamentoFuncionario == null || !atividadeLancamentoFuncionario.Any()) return true;
                    await _atividadeFuncionarioService.Populate(atividadeLancamentoFuncionario);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as SyncAlvo for AtividadeGrupo rows, with the empty check.
        /// </summary>
        public async Task<bool> SyncAtividadeGrupo()
        {
            try
            {
                IEnumerable<AtividadeGrupo> atividadesGrupo = await _atividadeGrupoService.GetListFromApi();

                try
                {
                    if (atividadesGrupo == null || !atividadesGrupo.Any()) return true;
                    await _atividadeGrupoService.Populate(atividadesGrupo);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as SyncAlvo for AtividadeGrupoFuncionario rows, with the empty check.
        /// </summary>
        public async Task<bool> SyncAtividadeGrupoFuncionario()
        {
            try
            {
                IEnumerable<AtividadeGrupoFuncionario> atividadeGrupoFuncionarios =
                await _atividadeGrupoFuncionarioService.GetListFromApi();

                try
                {
                    if (atividadeGrupoFuncionarios == null || !atividadeGrupoFuncionarios.Any()) return true;
                    await _atividadeGrupoFuncionarioService.Populate(atividadeGrupoFuncionarios);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as SyncAlvo for AtividadeGrupoMef rows. Sync reports it under the
        /// SyncAtividadeGrupoFuncionarioMef label.
        /// </summary>
        public async Task<bool> SyncAtividadeGrupoMef()
        {
            try
            {
                IEnumerable<AtividadeGrupoMef> atividadeGrupoMefs =
                await _atividadeGrupoMefService.GetListFromApi();

                try
                {
                    if (atividadeGrupoMefs == null || !atividadeGrupoMefs.Any()) return true;
                    await _atividadeGrupoMefService.Populate(atividadeGrupoMefs);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// No empty check, as in SyncAtividade, so a null or empty fetch result still reaches
        /// Populate.
        /// </summary>
        public async Task<bool> SyncCicloProdutivo()
        {
            try
            {
                IEnumerable<CicloProdutivo> cicloProdutivos =
                    await _cicloProdutivoService.GetListFromApi();

                try
                {
                    await _cicloProdutivoService.Populate(cicloProdutivos);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// No empty check, so the fetched list always reaches Populate.
        /// </summary>
        public async Task<bool> SyncCicloProdutivoProduto()
        {
            try
            {
                var cicloProdutivoProdutos =
                await _cicloProdutivoProdutoService.GetListFromApi();

                try
                {
                    await _cicloProdutivoProdutoService.Populate(cicloProdutivoProdutos);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as SyncAlvo, with the empty check.
        /// </summary>
        public async Task<bool> SyncDescarteMotivo()
        {
            try
            {
                IEnumerable<DescarteMotivo> descarteMotivos =
                await _descarteMotivoService.GetListFromApi();

                try
                {
                    if (descarteMotivos == null || !descarteMotivos.Any()) return true;
                    await _descarteMotivoService.Populate(descarteMotivos);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// No empty check, so the fetched Empresa list always reaches Populate.
        /// </summary>
        public async Task<bool> SyncEmpresa()
        {
            try
            {
                IEnumerable<Empresa> empresaApi = await _empresaService.GetListFromApi();

                try
                {
                    await _empresaService.Populate(empresaApi);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// No empty check, so the fetched Estagio list always reaches Populate.
        /// </summary>
        public async Task<bool> SyncEstagio()
        {
            try
            {
                var estagiosApi = await _estagioService.GetListFromApi();

                try
                {
                    await _estagioService.Populate(estagiosApi);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// No empty check, so the fetched Funcionario list always reaches Populate.
        /// </summary>
        public async Task<bool> SyncFuncionario()
        {
            try
            {
                IEnumerable<Funcionario> funcionariosApi =
                await _funcionarioService.GetListFromApi();

                try
                {
                    await _funcionarioService.Populate(funcionariosApi);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as SyncAlvo, with the empty check. In Sync it runs before
        /// SyncLocalizacaoSub and SyncLocalizacaoEspecifica.
        /// </summary>
        public async Task<bool> SyncLocalizacao()
        {
            try
            {
                IEnumerable<Localizacao> localizacoes = await _serviceLocalizacao.GetListFromApi();

                try
                {
                    if (localizacoes == null || !localizacoes.Any()) return true;
                    await _serviceLocalizacao.Populate(localizacoes);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as SyncAlvo, with the empty check, for LocalizacaoEspecifica rows.
        /// </summary>
        public async Task<bool> SyncLocalizacaoEspecifica()
        {
            try
            {
                var localizacaoEspecificaApi =
                await _localizacaoEspecificaService.GetListFromApi();

                try
                {
                    if (localizacaoEspecificaApi == null || !localizacaoEspecificaApi.Any()) return true;
                    await _localizacaoEspecificaService.Populate(localizacaoEspecificaApi);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as SyncAlvo, with the empty check, for LocalizacaoSub rows.
        /// </summary>
        public async Task<bool> SyncLocalizacaoSub()
        {
            try
            {
                IEnumerable<LocalizacaoSub> localizacoesSub =
                await _localizacaoSubService.GetListFromApi();

                try
                {
                    if (localizacoesSub == null || !localizacoesSub.Any()) return true;
                    await _localizacaoSubService.Populate(localizacoesSub);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs as the very last step of Sync, right after SyncLote. A null or empty list ends it
        /// with true.
        /// </summary>
        public async Task<bool> SyncLoteLocalizacao()
        {
            try
            {
                IEnumerable<LoteLocalizacao> loteLocalizacoes =
                            await _loteLocalizacaoService.GetListFromApi();

                try
                {
                    if (loteLocalizacoes == null || !loteLocalizacoes.Any()) return true;
                    await _loteLocalizacaoService.Populate(loteLocalizacoes);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as SyncAlvo, with the empty check. In Sync it runs near the end, after the
        /// config and product steps.
        /// </summary>
        public async Task<bool> SyncLote()
        {
            try
            {
                IEnumerable<Lote> loteApi = await _loteService.GetListFromApi();

                try
                {
                    if (loteApi == null || !loteApi.Any()) return true;
                    await _loteService.Populate(loteApi);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as SyncAlvo, with the empty check, for Mef rows.
        /// </summary>
        public async Task<bool> SyncMef()
        {
            try
            {
                IEnumerable<Mef> mefs = await _mefService.GetListFromApi();

                try
                {
                    if (mefs == null || !mefs.Any()) return true;
                    await _mefService.Populate(mefs);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Fetches the whole product list in one call. SyncProdutoInternal below works page by page
        /// instead.
        /// </summary>
        public async Task<bool> SyncProduto()
        {
            try
            {
                IEnumerable<Produto> produtoApi = await _produtoService.GetListFromApi();

                try
                {
                    if (produtoApi == null || !produtoApi.Any()) return true;
                    await _produtoService.Populate(produtoApi);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fetches one page of products, top items at page index page, and passes it to Populate
        /// even when the page is null or empty. Returns true when the page had items, so a caller
        /// can keep requesting the next index until it gets false. A SQLiteException is logged and
        /// rethrown. A fetch error propagates without being logged here.
        /// </summary>
        private async Task<bool> SyncProdutoInternal(int top, int page)
        {
            IEnumerable<Produto> list =
                            await _produtoService.GetListFromApi(top, page);

            try
            {
                await _produtoService.Populate(list);
            }
            catch (SQLite.SQLiteException ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                throw ex;
            }

            return await Task.FromResult(list != null && list.Any());
        }

        /// <summary>
        /// Downloads product-per-activity rows for one activity type. Null requests the set that
        /// Sync reports under the planning label.
        /// </summary>
        public async Task<bool> SyncProdutoByAtividade(AtividadePadrao? tipoAtividade, bool deleteall = false)
        {
            try
            {
                IEnumerable<ProdutoPorAtividade> produtoPorAtividades =
                    await _produtoPorAtividadeService.GetListFromApi(tipoAtividade);

                try
                {
                    // With deleteall the old rows go even when the server sends none.
                    if ((produtoPorAtividades == null || !produtoPorAtividades.Any()) && !deleteall) return true;
                    // When deleteall is set and the server sends nothing, Populate gets an empty
                    // list instead of null.
                    await _produtoPorAtividadeService.Populate(produtoPorAtividades ?? new List<ProdutoPorAtividade>(), deleteall);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as SyncAlvo, with the empty check, for ProdutoComposicao rows.
        /// </summary>
        public async Task<bool> SyncProdutoComposicao()
        {
            try
            {
                IEnumerable<ProdutoComposicao> produtoComposicoes = await _produtoComposicaoService.GetListFromApi();

                try
                {
                    if (produtoComposicoes == null || !produtoComposicoes.Any()) return true;
                    await _produtoComposicaoService.Populate(produtoComposicoes);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as SyncAlvo, with the empty check. Sync calls it only when
        /// Settings.ExpedicaoSync is set.
        /// </summary>
        public async Task<bool> SyncProdutoComercial()
        {
            try
            {
                IEnumerable<ProdutoComercial> produtoComercials = await _produtoComercialService.GetListFromApi();

                try
                {
                    if (produtoComercials == null || !produtoComercials.Any()) return true;
                    await _produtoComercialService.Populate(produtoComercials);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as SyncAlvo, with the empty check, for ProdutoResultadoColheita rows.
        /// </summary>
        public async Task<bool> SyncProdutoResultadoColheita()
        {
            try
            {
                IEnumerable<ProdutoResultadoColheita> produtoResultadoColheitas =
                await _produtoResultadoColheitaService.GetListFromApi();

                try
                {
                    if (produtoResultadoColheitas == null || !produtoResultadoColheitas.Any()) return true;
                    await _produtoResultadoColheitaService.Populate(produtoResultadoColheitas);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// No empty check, so the fetched Situacao list always reaches Populate.
        /// </summary>
        public async Task<bool> SyncSituacao()
        {
            try
            {
                IEnumerable<FENLEVIA.App.Models.Data.Situacao> situacoes = await _situacaoService.GetListFromApi();

                try
                {
                    await _situacaoService.Populate(situacoes);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// No empty check, so the fetched Status list always reaches Populate.
        /// </summary>
        public async Task<bool> SyncStatus()
        {
            try
            {
                IEnumerable<FENLEVIA.App.Models.Data.Status> statues = await _statusService.GetListFromApi();

                try
                {
                    await _statusService.Populate(statues);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// No empty check, so the fetched Planejamento list always reaches Populate.
        /// </summary>
        public async Task<bool> SyncPlanejamento()
        {
            try
            {
                var planejamentos = await _planejamentoService.GetListFromApi();

                try
                {
                    await _planejamentoService.Populate(planejamentos);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks the server about its queue for the stored connection string. Only the exact text
        /// empty yields true. The texts processing or anything else, an invalid result and any
        /// exception all yield false, so callers cannot tell a busy queue from an error.
        /// </summary>
        public async Task<bool> CheckQueueStatus()
        {
            try
            {
                // A missing setting sends an empty connstring parameter rather than skipping the
                // call.
                var connectionString = _settings.GetValueOrDefault("Setttings_ConnectionString", string.Empty);

                var result = await _apiService.CallApiGet<string>($"queue/status", $"?connstring={connectionString}");

                if (result.IsValid)
                {
                    // string.Equals is ordinal and case-sensitive here, so Empty or EMPTY counts
                    // as not empty. A null Result throws, and the catch turns that into false.
                    if (result.Result.Equals("empty"))
                    {
                        return true;
                    }
                    else if (result.Result.Equals("processing"))
                    {
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// Uploads stored LoteHistorico rows. Nothing stored means success without an API call. An
        /// invalid send returns false without logging and keeps the rows. Only a valid send leads
        /// to DeleteOldAsync on the same list.
        /// </summary>
        public async Task<bool> SyncHistorico()
        {
            try
            {

                var listHistoricoesDb =
                               await _loteHistoricoService.GetFullAllAsync();

                if (listHistoricoesDb == null || !listHistoricoesDb.Any())
                {
                    return true;
                }

                var resultHistoricoes =
                    await _loteHistoricoService.SendApi(listHistoricoesDb);

                if (!resultHistoricoes.IsValid)
                    return false;

                await _loteHistoricoService.DeleteOldAsync(listHistoricoesDb);
            }

            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Same pattern as SyncAlvo, with the empty check, for Requisicao rows.
        /// </summary>
        public async Task<bool> SyncRequisicoes()
        {
            try
            {
                var requisicoes = await _requisicaoService.GetListFromApi();

                try
                {
                    if (requisicoes == null || !requisicoes.Any()) return true;
                    await _requisicaoService.Populate(requisicoes);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each row's server id moves into IdColuna, and the row gets a fresh GUID as its local Id
        /// before Populate. For example, a row with Id 12 leaves with IdColuna 12 and a new random
        /// Id. A null Id gives IdColuna 0. The same server column gets a different local Id on
        /// every run.
        /// </summary>
        public async Task<bool> SyncColunasPersonalizadas()
        {
            try
            {
                var colunas = await _colunasPersonalizadasService.GetListFromApi();

                try
                {
                    // There is no null or empty check. A null list or an Id that is not a whole
                    // number throws inside this loop, and the outer catch turns that into false.
                    foreach (var item in colunas)
                    {
                        item.IdColuna = Convert.ToInt32(item.Id);
                        item.Id = Guid.NewGuid().ToString();
                    }
                    await _colunasPersonalizadasService.Populate(colunas);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Passes straight through to the API service's connectivity check. Nothing is caught here,
        /// so its exceptions reach the caller.
        /// </summary>
        public async Task<bool> TestServerConnectivity()
        {
            return await _apiService.TestServerConnectivity();
        }

        /// <summary>
        /// Copies the LoteDescricao display config from the config service into settings under a
        /// fixed key, storing the value as returned. Any exception from the fetch or the write
        /// gives false.
        /// </summary>
        public async Task<bool> SyncConfig()
        {
            try
            {
                var config = await _configService.GetConfigListaLoteDescricaoExibicao();

                try
                {
                    _settings.AddOrUpdateValue("Setttings_Lista_LoteDescricaoExibicao", config);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same as SyncConfig, but for the Planejamento display config and its own settings key.
        /// </summary>
        public async Task<bool> SyncConfigPlanejamento()
        {
            try
            {
                var config = await _configService.GetConfigListaPlanejamentoDescricaoExibicao();

                try
                {
                    _settings.AddOrUpdateValue("Setttings_Lista_PlanejamentoDescricaoExibicao", config);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the two steps above, the config is stored as a JSON string, so readers of this
        /// key must deserialize it.
        /// </summary>
        public async Task<bool> SyncConfigSituacaoStatusEstoque()
        {
            try
            {
                var config = await _configService.GetConfigSituacaoStatusEstoque();

                try
                {
                    _settings.AddOrUpdateValue("Settings_SituacaoStatusEstoque",
                        Newtonsoft.Json.JsonConvert.SerializeObject(config));
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as SyncAlvo, with the empty check, for the full OrdemProducao list. Sync
        /// calls it only when Settings.ExpedicaoSync is set.
        /// </summary>
        public async Task<bool> SyncOrdemProducao()
        {
            try
            {
                var ordens = await _ordemProducaoService.GetListFromApi();

                try
                {
                    if (ordens == null || !ordens.Any()) return true;
                    await _ordemProducaoService.Populate(ordens);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Refreshes the orders for one id through PopulateById instead of Populate. A null or
        /// empty result leaves local data untouched and returns true.
        /// </summary>
        public async Task<bool> SyncOrdemProducao(int idOP)
        {
            try
            {
                var ordens = await _ordemProducaoService.GetListFromApiById(idOP);

                try
                {
                    if (ordens == null || !ordens.Any()) return true;
                    await _ordemProducaoService.PopulateById(ordens);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same as the id overload, but looks orders up by a code string and stores them through
        /// PopulateById.
        /// </summary>
        public async Task<bool> SyncOrdemProducaoByIdCodigoPedidoCVH(string codigo)
        {
            try
            {
                var ordens = await _ordemProducaoService.GetListFromApiByIdCodigoPedidoCVH(codigo);

                try
                {
                    if (ordens == null || !ordens.Any()) return true;
                    await _ordemProducaoService.PopulateById(ordens);
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends OrdemProducaoProdutoDTO items and, when the server accepts them, deletes each one
        /// locally in order. The server result is returned unchanged when all deletes succeed. A
        /// SQLiteException during the deletes, or any exception from the send, is replaced by a
        /// result holding MensagemFalhaInesperada, and items deleted before such a failure stay
        /// deleted.
        /// </summary>
        public async Task<CommandResult<IEnumerable<OrdemProducaoProdutoDTO>>> SyncSendOrdemProducao(IEnumerable<OrdemProducaoProdutoDTO> ordemProducao)
        {
            try
            {
                var validation = await _ordemProducaoService.SendOrdemProducao(ordemProducao);

                try
                {
                    // An invalid result is returned as it is and nothing is deleted, so the caller
                    // can resend the same items.
                    if (validation.IsValid)
                    {
                        foreach (var item in ordemProducao)
                        {
                            await _ordemProducaoService.DeleteAsync(item);
                        }
                    }

                    return validation;
                }
                catch (SQLite.SQLiteException ex)
                {
                    LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return new CommandResult<IEnumerable<OrdemProducaoProdutoDTO>>(new[]
                    {
                       AppResources.MensagemFalhaInesperada
                    });
                }
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new CommandResult<IEnumerable<OrdemProducaoProdutoDTO>>(new[]
                {
                        AppResources.MensagemFalhaInesperada
                });
            }
        }

        #endregion

        #region Internal Methods
        /// <summary>
        /// Reports a sync as due once seven days have passed since LastSynced. The getter falls
        /// back to a fixed early date when nothing is stored, so a device that never finished a
        /// full run is always due.
        /// </summary>
        private async Task<bool> NeedsToSyncAsync()
        {
            if (LastSynced == null)
            {
                return true;
            }

            // Worked example: a sync stored at day 1 noon plus seven days gives day 8 noon. Any
            // check at or after that instant returns true, and any earlier check falls through to
            // false.
            if (LastSynced.GetValueOrDefault(new DateTime(1970, 1, 1)).AddDays(7) <= DateTime.UtcNow)
            {
                return true;
            }

            return await Task.FromResult(false);
        }

        /// <summary>
        /// Ends a run as failed because the server queue is busy. It removes LastSynced, marks the
        /// run failed, clears SyncInProgress and appends the SyncFailedQueue label to FailedAt,
        /// then reports item as the failing step to ProgressChanged and SyncEnded. Unlike
        /// SyncCompleted it stores SyncFailedQueue rather than item in FailedAt.
        /// </summary>
        private void SyncCompletedWaitQueue(string item)
        {
            LastSynced = null;
            LastSyncFailed = true;
            SyncInProgress = false;
            FailedAt = new List<string>(FailedAt) { AppResources.SyncFailedQueue };
            OnProgressChanged(true, item, false);
            SyncEnded?.Invoke(this, new ExtendedSyncEventArgs(true, item, false));
        }
        /// <summary>
        /// Records the outcome of a run in one place. full decides whether LastSynced changes:
        /// success stamps the local time, failure removes it, and with full false it is left alone.
        /// When item is given, it is appended by assigning a copied list, which the FailedAt setter
        /// persists. For example, if FailedAt holds one label and Sync fails at SyncLote, FailedAt
        /// ends with both labels.
        /// </summary>
        private void SyncCompleted(bool successfully, string item = null, bool full = true, bool syncAtividadeOnlineFailed = false)
        {
            if (full)
            {
                LastSynced = successfully ? DateTime.Now : (DateTime?)null;
            }
            LastSyncFailed = !successfully;
            SyncInProgress = false;

            if (!string.IsNullOrEmpty(item))
            {
                FailedAt = new List<string>(FailedAt) { item };
            }

            OnProgressChanged(true, item, successfully);
            SyncEnded?.Invoke(this, new ExtendedSyncEventArgs(true, item, successfully, syncAtividadeOnlineFailed));
        }

        /// <summary>
        /// Collects every page from a paged API service into one list. Pages are requested from
        /// index 0 with Constants.APIPagedSize items each, and the loop stops at the first null or
        /// empty page. For example, with a page size of 100 and 250 rows, pages 0 to 2 return 100,
        /// 100 and 50, page 3 returns nothing, and the result holds 250 items after four calls.
        /// </summary>
        async Task<IEnumerable<T>> LoopGetPaged<T>(IApiServiceGet<T> service)
        {
            List<T> result = new List<T>();
            bool pageNext = true;
            int page = 0;

            while (pageNext)
            {
                // page advances right after the call and before the empty check. A short final
                // page does not end the loop; only an empty or null page does.
                var list = await service.GetListFromApi(Constants.APIPagedSize, page); page++;

                // Se não retornou dados, finaliza o laço
                if (list == null || !list.Any())
                {
                    pageNext = false;
                    continue;
                }

                // Caso retornou algo, acrescenta ao resultado.
                result.AddRange(list);
            }

            return result;
        }
        #endregion


        /// <summary>
        /// Forwards to Crash.Log with the runtime type name as the category and the caller's label
        /// as the subcategory. Callers add a note in parentheses when one method logs from more
        /// than one place.
        /// </summary>
        public void LogCrash(Exception e, string subCategory)
        {
            Crash.Log(e, GetType().Name, subCategory);
        }
    }
}
