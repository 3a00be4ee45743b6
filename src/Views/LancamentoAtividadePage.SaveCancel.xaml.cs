/*
 * Handles the end of an activity entry on this page: placing its table sections, writing a draft
 * or a final record, restoring a draft, and cancelling. SaveAtividadeAsync(true) serializes
 * AtividadeLancamento into settings as a draft. SaveAtividadeAsync() rebuilds custom-column values
 * from the cells, prunes lots by planting date, requires reserved-lot QR codes, drops unselected
 * rows, validates, and passes a mapped DTO to the entry service. Settings hold two linked values,
 * the current entry id and the draft, and GetCurrentLancamentoAtividade restores the draft only
 * when both are set and the draft's Id matches. A successful final save and a cancel both clear
 * the current id before moving to another page, so the draft is no longer restored.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AutoMapper;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Services.Validators;
using FENLEVIA.App.Utilities.Helpers;
using FENLEVIA.App.ViewModels;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace FENLEVIA.App.Views
{
    public partial class LancamentoAtividadePage : ContentPage, ICrash
    {
        /// <summary>
        /// Returns the Table.Root position for a section of kind e, right after the nearest earlier
        /// section that exists. Each case looks at the section just before it in a fixed order. If
        /// that field is null, the method recurses with sum false, so the +1 is added only once, by
        /// the outermost call. Example: for Produto, with TableSectionEstagio null and
        /// TableSectionCicloProdutivo at index 5, the Estagio call returns 5 and Produto gets 6.
        /// </summary>
        private int GetIndextableForSection(ETableSection e, bool sum = true)
        {
            var index = 0;
            switch (e)
            {
                // The chain ends here: when no earlier section is found, index 0 becomes position
                // 1 after the +1.
                case ETableSection.Atividade:
                    index = 0;
                    break;
                case ETableSection.Funcionario:
                    index = TableSectionAtividade != null ? Table.Root.IndexOf(TableSectionAtividade) : GetIndextableForSection(ETableSection.Atividade, false);
                    break;
                case ETableSection.Mef:
                    index = TableSectionFuncionario != null ? Table.Root.IndexOf(TableSectionFuncionario) : GetIndextableForSection(ETableSection.Funcionario, false);
                    break;
                case ETableSection.LocalizacaoOrigem:
                    index = TableSectionMef != null ? Table.Root.IndexOf(TableSectionMef) : GetIndextableForSection(ETableSection.Mef, false);
                    break;
                case ETableSection.LocalizacaoSubOrigem:
                    index = TableSectionLocalizacao != null ? Table.Root.IndexOf(TableSectionLocalizacao) : GetIndextableForSection(ETableSection.LocalizacaoOrigem, false);
                    break;
                case ETableSection.LocalizacaoEspecificaOrigem:
                    index = TableSectionLocalizacaoSub != null ? Table.Root.IndexOf(TableSectionLocalizacaoSub) : GetIndextableForSection(ETableSection.LocalizacaoSubOrigem, false);
                    break;
                case ETableSection.Lote:
                    // Lote comes after a group of origin localisation levels. The deepest level
                    // present is tried first, then the shallower ones, and only then does the
                    // method recurse further back.
                    index = TableSectionLocalizacaoEspecifica != null ? Table.Root.IndexOf(TableSectionLocalizacaoEspecifica) :
                            TableSectionLocalizacaoSub != null ? Table.Root.IndexOf(TableSectionLocalizacaoSub) :
                            TableSectionLocalizacao != null ? Table.Root.IndexOf(TableSectionLocalizacao) :
                                                              GetIndextableForSection(ETableSection.LocalizacaoEspecificaOrigem, false);
                    break;
                case ETableSection.LocalizacaoDestino:
                    index = TableSectionLote != null ? Table.Root.IndexOf(TableSectionLote) : GetIndextableForSection(ETableSection.Lote, false);
                    break;
                case ETableSection.LocalizacaoSubDestino:
                    index = TableSectionLocalizacaoDestino != null ? Table.Root.IndexOf(TableSectionLocalizacaoDestino) : GetIndextableForSection(ETableSection.LocalizacaoDestino, false);
                    break;
                case ETableSection.LocalizacaoEspecificaDestino:
                    index = TableSectionLocalizacaoSubDestino != null ? Table.Root.IndexOf(TableSectionLocalizacaoSubDestino) : GetIndextableForSection(ETableSection.LocalizacaoSubDestino, false);
                    break;
                case ETableSection.CicloProdutivo:
                    // Same scheme as Lote, for the destination levels: specific, then sub, then
                    // top level.
                    index = TableSectionLocalizacaoEspecificaDestino != null ? Table.Root.IndexOf(TableSectionLocalizacaoEspecificaDestino) :
                            TableSectionLocalizacaoSubDestino != null ? Table.Root.IndexOf(TableSectionLocalizacaoSubDestino) :
                            TableSectionLocalizacaoDestino != null ? Table.Root.IndexOf(TableSectionLocalizacaoDestino) :
                                                          GetIndextableForSection(ETableSection.LocalizacaoEspecificaDestino, false);
                    break;
                case ETableSection.Estagio:
                    index = TableSectionCicloProdutivo != null ? Table.Root.IndexOf(TableSectionCicloProdutivo) : GetIndextableForSection(ETableSection.CicloProdutivo, false);
                    break;
                case ETableSection.Produto:
                    index = TableSectionEstagio != null ? Table.Root.IndexOf(TableSectionEstagio) : GetIndextableForSection(ETableSection.Estagio, false);
                    break;
                case ETableSection.DescarteMotivo:
                    index = TableSectionProduto != null ? Table.Root.IndexOf(TableSectionProduto) : GetIndextableForSection(ETableSection.Produto, false);
                    break;
                case ETableSection.Alvo:
                    index = TableSectionDescarteMotivo != null ? Table.Root.IndexOf(TableSectionDescarteMotivo) : GetIndextableForSection(ETableSection.DescarteMotivo, false);
                    break;
                case ETableSection.Avaliacao:
                    index = TableSectionAlvo != null ? Table.Root.IndexOf(TableSectionAlvo) : GetIndextableForSection(ETableSection.Alvo, false);
                    break;
                case ETableSection.Requisicoes:
                    index = TableSectionAvaliacao != null ? Table.Root.IndexOf(TableSectionAvaliacao) : GetIndextableForSection(ETableSection.Avaliacao, false);
                    break;
                case ETableSection.NovaEmpresa:
                    index = TableSectionRequisicao != null ? Table.Root.IndexOf(TableSectionRequisicao) : GetIndextableForSection(ETableSection.Requisicoes, false);
                    break;
                case ETableSection.Observacao:
                    index = TableSectionNovaEmpresa != null ? Table.Root.IndexOf(TableSectionNovaEmpresa) : GetIndextableForSection(ETableSection.NovaEmpresa, false);
                    break;
                case ETableSection.ColunaPersonalizada:
                    index = TableSectionObservacao != null ? Table.Root.IndexOf(TableSectionObservacao) : GetIndextableForSection(ETableSection.Observacao, false);
                    break;
                // Any other value starts from the section count.
                default:
                    index = Table.Root.Count;
                    break;
            }

            // Only the outermost call adds 1. Recursive calls pass sum false, so they return the
            // earlier section's own index.
            return index + (sum ? 1 : 0);
        }

        /// <summary>
        /// Deletes the open entry and then shows HomePage. With silent false the user must confirm
        /// first, and a No answer changes nothing.
        /// </summary>
        public async Task CancelAtividadeAsync(bool silent = false)
        {
            if (!silent)
            {
                if (!await DisplayAlert(AppResources.Atencao, AppResources.MensagemDesejaCancelarAtividade, AppResources.Sim, AppResources.Nao))
                    return;
            }

            await _deviceActionService.ShowLoadingAsync(AppResources.CancelingAtividadeLancamento);

            // Deletion runs before the current id is cleared. The draft stays in settings, but it
            // is not restored, because GetCurrentLancamentoAtividade also needs the id.
            await JustCancelAtividadeAsync();

            await UpdateCurrentLancamentoAtividadeId();

            await _deviceActionService.HideLoadingAsync();

            _deviceActionService.Toast(AppResources.MensagemAtividadeCancelada);

            // The menu is refreshed after the id is cleared, so it is rebuilt from the new
            // setting.
            App.RefreshMenuPage();
            await App.MenuNavigateNewPage(new HomePage());
        }

        /// <summary>
        /// Stores the id of the entry in progress, which the menu, the lists and the sync page read;
        /// with no id the setting is cleared and no entry counts as in progress.
        /// </summary>
        private Task UpdateCurrentLancamentoAtividadeId(string id = null)
        {
            // Called with no argument after a cancel or a successful final save, both of which end
            // the entry in progress.
            _settings.AddOrUpdateValue(Constants.LancamentoAtividadeCurrent, id);

            // The settings write is synchronous; the completed task only lets callers await this
            // step like the others.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Brings back the entry in progress: the draft that SaveAtividadeAsync(true) keeps, when it
        /// belongs to the entry whose id is stored as current, replaces the new entry and its
        /// sections are rebuilt as for an edit.
        /// </summary>
        private async Task GetCurrentLancamentoAtividade()
        {
            var idAtual = _settings.GetValueOrDefault(Constants.LancamentoAtividadeCurrent, (string)null);
            var rascunho = _settings.GetValueOrDefault(Constants.AtividadeEmAndamento, (string)null);

            // Both the id and the draft must be present. If either is missing there is nothing to
            // resume, and the fresh entry stays.
            if (string.IsNullOrEmpty(idAtual) || string.IsNullOrEmpty(rascunho))
                return;

            var atividadeLancamento = JsonConvert.DeserializeObject<AtividadeLancamentoViewModel>(rascunho);

            // A draft belonging to another entry, or JSON that deserializes to null, is ignored
            // rather than loaded under the current id.
            if (atividadeLancamento == null || atividadeLancamento.Id != idAtual)
                return;

            await _deviceActionService.ShowLoadingAsync(AppResources.LoadingAtividadeLancamento);

            AtividadeLancamento = atividadeLancamento;

            // Rebuilds the screen from the Atividade section onward, after the restored entry has
            // been assigned.
            await UpdateScreenAsync(ETableSection.Atividade, false);

            await _deviceActionService.HideLoadingAsync();
        }

        /// <summary>
        /// Deletes the current entry through the service with no prompt, no progress display and no
        /// settings change. CancelAtividadeAsync adds those steps around it.
        /// </summary>
        private async Task JustCancelAtividadeAsync()
        {
            var atividadeLancamento = AtividadeLancamento;

            await _atividadeLancamentoService.DeleteAsync(Mapper.Map<AtividadeLancamentoViewModel, AtividadeLancamentoDTO>(atividadeLancamento));
        }

        /// <summary>
        /// With emAndamento true, stores the entry as a draft in settings; otherwise validates it
        /// and saves it for good. Every early return leaves AtividadeLancamento as changed up to
        /// that point, so lots pruned before a failed check stay pruned.
        /// </summary>
        private async Task SaveAtividadeAsync(bool emAndamento = false)
        {
            // Drafts are written only when the in-progress setting is on; a final save ignores
            // that setting.
            if (emAndamento && !_settings_salvarAndamento)
                return;

            // Nothing is written while editing or when saving is switched off, whether draft or
            // final.
            if (_editing || !_save)
                return;

            // Unselected lots are dropped here, before the checks of a final save, only when no
            // origin localisation of any level is chosen; a draft keeps them, as the lot picker
            // offers them. The final save later drops unselected lots in every case.
            if (!emAndamento && !AtividadeLancamento.Localizacoes.Any() &&
                !AtividadeLancamento.Localizacoessub.Any() &&
                !AtividadeLancamento.Localizacoesespecifica.Any())
            {
                AtividadeLancamento.AtividadeLancamentoLotes.RemoveAll(i => !i.IsSelected);
            }

            // The list is rebuilt from the cells on every call. It is created when null and then
            // emptied, so values never pile up across saves.
            if (AtividadeLancamento.AtividadeLancamentoColunasPersonalizadas == null)
            {
                AtividadeLancamento.AtividadeLancamentoColunasPersonalizadas = new ExtendedList<AtividadeLancamentoColunaPersonalizadaViewModel>();
            }

            AtividadeLancamento.AtividadeLancamentoColunasPersonalizadas.Clear();
            if (ColunasPersonalizadasTableSections != null)
            {
                foreach (var col in ColunasPersonalizadasTableSections)
                {
                    string val = null;

                    // Each custom column owns one section whose first cell holds its value, and
                    // the cell type must match TipoColuna. A failed cast is logged and leaves val
                    // null.
                    try
                    {
                        // A TipoColuna with no case here also leaves val null, which blocks a
                        // final save below.
                        switch (col.ColunaPersonalizada.TipoColuna)
                        {
                            case TipoCampoColunaPersonalizada.TIPO_VARCHAR:
                                val = ((EntryCell)col.Section[0]).Text;
                                break;
                            case TipoCampoColunaPersonalizada.TIPO_INT:
                                val = ((EntryCell)col.Section[0]).Text;
                                break;
                            case TipoCampoColunaPersonalizada.TIPO_DECIMAL:
                                val = ((EntryCell)col.Section[0]).Text;
                                break;
                            case TipoCampoColunaPersonalizada.TIPO_BIT:
                                // Switches give the literal strings true or false, so their value
                                // is never empty unless the cast fails.
                                val = ((SwitchCell)col.Section[0]).On ? "true" : "false";
                                break;
                            case TipoCampoColunaPersonalizada.TIPO_DATETIME:
                                // The date is written as year, month and day joined by hyphens,
                                // with a four-digit year, two-digit month and day, and no time of
                                // day.
                                val = ((ExtendedViewCellDate)col.Section[0]).DatePicker.Date.ToString("yyyy-MM-dd");
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        LogCrash(e, MethodBase.GetCurrentMethod().Name);
                    }

                    // A draft accepts empty values. A final save stops at the first empty column
                    // and names it by its alias in place of the #coluna# token.
                    if (!emAndamento && string.IsNullOrEmpty(val))
                    {
                        // Hides any loading indicator still on screen before the alert.
                        await _deviceActionService.HideLoadingAsync();
                        await DisplayAlert(AppResources.FailedSaveLancamentoAtividade,
                                   AppResources.FailedSaveLancamentoAtividadeColunaPersonalizadaInformeValor
                                   .Replace("#coluna#", col.ColunaPersonalizada.AliasColuna),
                                   AppResources.Ok);
                        return;
                    }

                    // The row is tied to the entry by its Id and keeps the column's id, name and
                    // alias alongside the text value.
                    AtividadeLancamento.AtividadeLancamentoColunasPersonalizadas.Add(new AtividadeLancamentoColunaPersonalizadaViewModel
                    {
                        IdColuna = col.ColunaPersonalizada.IdColuna,
                        IdAtividadeLancamento = AtividadeLancamento.Id,
                        NomeColuna = col.ColunaPersonalizada.NomeColuna,
                        AliasColuna = col.ColunaPersonalizada.AliasColuna,
                        Valor = val
                    });
                }
            }


            if (emAndamento)
            {
                // The planning flags are cleared on the entry itself, not only on the serialized
                // copy. The method ends right after the write, so none of the checks below apply
                // to drafts.
                AtividadeLancamento.Planejamento = false;
                AtividadeLancamento.PlanejamentoHasDetails = false;
                _settings.AddOrUpdateValue("AtividadeEmAndamento", JsonConvert.SerializeObject(AtividadeLancamento), null);
                return;
            }

            #region Validate Planejamento PrePlantio 

            // Planting-date checks apply only to activities that take lots and whose default kind
            // is not Normal.
            if (AtividadeLancamento.Atividade.InformarLotes)
            {
                if (AtividadeLancamento.Atividade.AtividadePadrao != AtividadePadrao.Normal)
                {
                    // Sequence 1 expects lots planted after the start date. Any lot planted on or
                    // before that date raises the alert. The filter still keeps a lot planted on
                    // that very date and lots with no date; only earlier dates are dropped.
                    if (AtividadeLancamento.Atividade.Sequencia == 1 && AtividadeLancamento.AtividadeLancamentoLotes.Any(i => i.Lote.PlantioData <= AtividadeLancamento.DataInicial))
                    {
                        await DisplayAlert(AppResources.Atencao, AppResources.AtividadePrePlantioSelecionadoLotePlantioAnteriorAtividade, AppResources.Ok);

                        var removed = AtividadeLancamento.AtividadeLancamentoLotes.Where(i => i.Lote.PlantioData == null || i.Lote.PlantioData >= AtividadeLancamento.DataInicial);
                        // dif is evaluated before the list is replaced, because removed is a lazy
                        // query over the current list. The dropped ids go into the note
                        // comma-joined, as 7,9 for lots 7 and 9.
                        var dif = AtividadeLancamento.AtividadeLancamentoLotes.Except(removed);
                        if (dif.Any())
                        {
                            AtividadeLancamento.Observacao += $"\n\rLotes com data de Plantio MENOR DO QUE a data de execução do lançamento, foram removidos: {string.Join(",", dif.Select(i => i.IdLote))}";
                        }

                        AtividadeLancamento.AtividadeLancamentoLotes = removed.ToExtendedList();


                    }

                    // Sequence 0 expects lots already planted. Undated lots and lots planted on or
                    // after the start raise the alert. The filter keeps dated lots up to and
                    // including the start date, so only undated and later lots are dropped.
                    if (AtividadeLancamento.Atividade.Sequencia == 0 && AtividadeLancamento.AtividadeLancamentoLotes.Any(i => i.Lote.PlantioData == null || i.Lote.PlantioData >= AtividadeLancamento.DataInicial))
                    {
                        await DisplayAlert(AppResources.Atencao, AppResources.AtividadePrePlantioSelecionadoLotePlantioPosteriorAtividade, AppResources.Ok);

                        var removed = AtividadeLancamento.AtividadeLancamentoLotes.Where(i => i.Lote.PlantioData != null && i.Lote.PlantioData <= AtividadeLancamento.DataInicial);

                        var dif = AtividadeLancamento.AtividadeLancamentoLotes.Except(removed);
                        if (dif.Any())
                        {
                            AtividadeLancamento.Observacao += $"\n\rLotes com data de Plantio MAIOR DO QUE a data de execução do lançamento, foram removidos: {string.Join(",", dif.Select(i => i.IdLote))}";
                        }

                        AtividadeLancamento.AtividadeLancamentoLotes = removed.ToExtendedList();
                    }
                }

                // For any lot-taking activity, at least one lot must remain after pruning.
                // Otherwise only a toast is shown and nothing is saved.
                if (!AtividadeLancamento.AtividadeLancamentoLotes.Any())
                {
                    _deviceActionService.Toast(AppResources.MensagemSelecioneLote);
                    return;
                }
            }

            #endregion

            #region Validate Produto LoteReservado QrCode

            if (AtividadeLancamento.Atividade.QRCodeNumeroLoteReservado)
            {
                // An own-production product without a reserved-lot QR code opens the scanner and
                // ends this save. QRCodeReservadoLido saves again once every such product has its
                // code.
                if (AtividadeLancamento.AtividadeLancamentoProdutos.Any(i => i.Produto.TipoNovo == TipoProduto.ProducaoPropria && string.IsNullOrEmpty(i.QRCodeNumeroLoteReservado)))
                {
                    await CallScanPageQRCodeReservado();
                    return;
                }
            }


            #endregion


            try
            {
                // The draft is cleared before validation runs. If the final save fails, no
                // in-progress copy remains in settings until a section is refreshed again.
                _settings.AddOrUpdateValue("AtividadeEmAndamento", (string)null, null);

                //HoraIncial & HoraFinal
                var now = DateTime.Now;
                // A zero end time counts as unset and becomes the current hour and minute, with
                // seconds zeroed. An end time of exactly midnight is therefore replaced too.
                if (AtividadeLancamento.HoraFinal == default(TimeSpan))
                {
                    AtividadeLancamento.HoraFinal = new TimeSpan(now.Hour, now.Minute, 0);
                }
                // Every worker and machine row gets the entry's start and end times, overwriting
                // any per-row values.
                foreach (var i in AtividadeLancamento.AtividadeLancamentoFuncionarios)
                {
                    i.HoraInicial = AtividadeLancamento.HoraInicial;
                    i.HoraFinal = AtividadeLancamento.HoraFinal;
                }
                foreach (var i in AtividadeLancamento.AtividadeLancamentoMefs)
                {
                    i.HoraInicial = AtividadeLancamento.HoraInicial;
                    i.HoraFinal = AtividadeLancamento.HoraFinal;
                }

                await _deviceActionService.ShowLoadingAsync(AppResources.SavingAtividadeLancamento);

                // Final pruning: lots and products are also dropped when their quantity is zero,
                // while workers and machines are dropped only when unselected. Validation sees the
                // pruned lists.
                AtividadeLancamento.AtividadeLancamentoLotes.RemoveAll(i => !i.IsSelected || i.QuantidadeMovimento == 0);
                AtividadeLancamento.AtividadeLancamentoMefs.RemoveAll(i => !i.IsSelected);
                AtividadeLancamento.AtividadeLancamentoFuncionarios.RemoveAll(i => !i.IsSelected);
                AtividadeLancamento.AtividadeLancamentoProdutos.RemoveAll(i => !i.IsSelected || i.Quantidade == 0);

                // The factory picks a validator for this entry and gives it the lot-localisation
                // and entry services. Only the first error message is shown.
                var validation = AtividadeLancamentoPersistenceValidatorFactory.GetPersistenceValidator(AtividadeLancamento, _loteLocalizacaoService, _atividadeLancamentoService).Validate(AtividadeLancamento);

                if (!validation.IsValid)
                {
                    await _deviceActionService.HideLoadingAsync();
                    await DisplayAlert(AtividadeLancamento.LancamentoPlanejamento ? AppResources.FailedSaveLancamentoPlanejamento : AppResources.FailedSaveLancamentoAtividade,
                                   validation.Errors.FirstOrDefault(),
                                   AppResources.Ok);

                    // The entry stays open to be corrected: the workers and machines dropped above
                    // are offered again, and their sections' refresh writes the draft back.
                    await ReloadFuncionarios();
                    await ReloadMefs();

                    return;
                }

                // The entry is marked finished before it is mapped, so the saved DTO is no longer
                // in progress.
                AtividadeLancamento.EmAndamento = false;

                // Both values are read before saving and decide the next page. Entries of online
                // activities go to the sync page for this id; all others go to HomePage.
                var appOnline = AtividadeLancamento.Atividade.APPOnline;
                var idLancamento = AtividadeLancamento.Id;

                await _atividadeLancamentoService.SaveAtividadeLancamento(Mapper.Map<AtividadeLancamentoViewModel, AtividadeLancamentoDTO>(AtividadeLancamento));

                await _deviceActionService.HideLoadingAsync();

                _deviceActionService.Toast(AtividadeLancamento.LancamentoPlanejamento ? AppResources.SavedLancamentoPlanejamento : AppResources.SavedLancamentoAtividade);

                // The id is cleared only after the save succeeds, so a failed save keeps this
                // entry as current.
                await UpdateCurrentLancamentoAtividadeId();

                if (appOnline)
                {
                    await App.MenuNavigateNewPage(new SincronizacaoLancamentoPage(idLancamento));
                }
                else
                {
                    await App.MenuNavigateNewPage(new HomePage());
                }
            }
            catch (Exception e)
            {
                // Any exception from the steps above ends up here. It is logged, the loading
                // indicator is hidden, and the page stays on the entry. The same resource text
                // serves as both title and message.
                LogCrash(e, MethodBase.GetCurrentMethod().Name);
                await _deviceActionService.HideLoadingAsync();
                await DisplayAlert(AtividadeLancamento.LancamentoPlanejamento ? AppResources.FailedSaveLancamentoPlanejamento : AppResources.FailedSaveLancamentoAtividade,
                    AtividadeLancamento.LancamentoPlanejamento ? AppResources.FailedSaveLancamentoPlanejamento : AppResources.FailedSaveLancamentoAtividade,
                               AppResources.Ok);
            }
        }
    }
}
