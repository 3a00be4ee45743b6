/*
 * Handles a scanned QR code on the activity entry page, refreshes the page sections that the scan
 * changed, and fills in the productive cycle and stage for the selected batches. ReadQrCodeAsync
 * resolves the code to a record and, when a location is read while batch links exist, asks whether
 * those links should be dropped. It then passes the record to QrCode.ReadQrCodeAsync, refreshes
 * each section reported as changed, and reloads batches when an origin location changed.
 * UpdateScreenCicloProdutivo reads the activity's AtividadePadrao and, for stage change,
 * productive cycle and transplant activities, picks a cycle from the selected batches' products
 * and a stage within it. Both methods read and write the shared AtividadeLancamento; ReadingQrCode
 * is true while a scan is being handled and is set back to false on each return path.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using Refractored.FabControl;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEVIA.App.Abstractions;
using FFImageLoading.Transformations;
using Microsoft.AppCenter.Analytics;

namespace FENLEVIA.App.Views
{
    public partial class LancamentoAtividadePage : ContentPage, ICrash
    {
        /// <summary>
        /// Blank or whitespace input only shows the not-recognized alert. Any exception inside is
        /// logged through LogCrash and shown to the user with its message, so nothing propagates to
        /// the scanner caller.
        /// </summary>
        public async Task ReadQrCodeAsync(string qrcode)
        {
            // The event is sent before the input is checked, so empty scans are counted as well.
            Analytics.TrackEvent("Leitura de qrcode");

            if (!string.IsNullOrWhiteSpace(qrcode))
            {
                try
                {
                    ReadingQrCode = true;

                    // Item1 carries the record's type and Item2 the record itself; a null Item2
                    // means no record matched the code, and the method stops after the alert.
                    Tuple<Type, dynamic> result = await QrCode.GetObject(qrcode, true);

                    if (result.Item2 == null)
                    {
                        await DisplayAlert(AppResources.TitleQRCode, AppResources.MensagemQRCodeRegistroNaoEncontrado, AppResources.Ok);

                        ReadingQrCode = false;
                        return;
                    }

                    // Stays false unless the scan is one of the three location types and the entry
                    // already has batch links. In that case it takes the user's answer, which is
                    // true when Sim is chosen.
                    bool deleteLoteRelacao = false;
                    if (result.Item1 == typeof(Localizacao) ||
                        result.Item1 == typeof(LocalizacaoSub) ||
                        result.Item1 == typeof(LocalizacaoEspecifica))
                    {
                        if (AtividadeLancamento.AtividadeLancamentoLotes.Any())
                        {
                            deleteLoteRelacao = await DisplayAlert(AppResources.Atencao, AppResources.MensagemAtividadeLeituraQRCodeLocalizacaoDestino, AppResources.Sim, AppResources.Nao);
                        }
                    }

                    // Applies the record to AtividadeLancamento and returns an error message plus
                    // the list of sections that changed. A non-empty message stops here with a
                    // toast, and no section is refreshed.
                    Tuple<string, List<ETableSection>> resultado = await QrCode.ReadQrCodeAsync(AtividadeLancamento, result, deleteLoteRelacao);
                    var errorMessage = resultado.Item1;
                    var updatedTables = resultado.Item2;

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        _deviceActionService.Toast(errorMessage, false);
                        ReadingQrCode = false;

                        return;
                    }

                    // Set when any origin location level changed, so batches are reloaded once
                    // after the loop rather than once per section.
                    bool carregarLotesLocalizacao = false;

                    foreach (var updatedTable in updatedTables)
                    {
                        // Each reported section is refreshed with false as the second argument, in
                        // the order the list gives; sections missing from the switch are ignored.
                        // For example, a list holding LocalizacaoOrigem and Lote refreshes both,
                        // then triggers the batch reload below.
                        switch (updatedTable)
                        {
                            case ETableSection.Atividade:
                                await UpdateScreenAsync(ETableSection.Atividade, false);
                                break;
                            case ETableSection.Funcionario:
                                await UpdateScreenAsync(ETableSection.Funcionario, false);
                                break;
                            case ETableSection.Mef:
                                await UpdateScreenAsync(ETableSection.Mef, false);
                                break;
                            case ETableSection.LocalizacaoOrigem:
                                await UpdateScreenAsync(ETableSection.LocalizacaoOrigem, false);
                                carregarLotesLocalizacao = true;
                                break;
                            case ETableSection.LocalizacaoSubOrigem:
                                await UpdateScreenAsync(ETableSection.LocalizacaoSubOrigem, false);
                                carregarLotesLocalizacao = true;
                                break;
                            case ETableSection.LocalizacaoEspecificaOrigem:
                                await UpdateScreenAsync(ETableSection.LocalizacaoEspecificaOrigem, false);
                                carregarLotesLocalizacao = true;
                                break;
                            case ETableSection.LocalizacaoDestino:
                                await UpdateScreenAsync(ETableSection.LocalizacaoDestino, false);
                                break;
                            case ETableSection.LocalizacaoSubDestino:
                                await UpdateScreenAsync(ETableSection.LocalizacaoSubDestino, false);
                                break;
                            case ETableSection.LocalizacaoEspecificaDestino:
                                await UpdateScreenAsync(ETableSection.LocalizacaoEspecificaDestino, false);
                                break;
                            case ETableSection.CicloProdutivo:
                                await UpdateScreenAsync(ETableSection.CicloProdutivo, false);
                                break;
                            case ETableSection.Estagio:
                                await UpdateScreenAsync(ETableSection.Estagio, false);
                                break;
                            case ETableSection.Produto:
                                await UpdateScreenAsync(ETableSection.Produto, false);
                                break;
                            case ETableSection.Lote:
                                await UpdateScreenAsync(ETableSection.Lote, false);
                                break;
                            case ETableSection.DescarteMotivo:
                                await UpdateScreenAsync(ETableSection.DescarteMotivo, false);
                                break;
                            case ETableSection.Alvo:
                                await UpdateScreenAsync(ETableSection.Alvo, false);
                                break;
                            case ETableSection.Avaliacao:
                                await UpdateScreenAsync(ETableSection.Avaliacao, false);
                                break;
                            case ETableSection.NovaEmpresa:
                                await UpdateScreenAsync(ETableSection.NovaEmpresa, false);
                                break;
                        }
                    }

                    if (carregarLotesLocalizacao)
                    {
                        // The reload runs only while the entry still holds at least one location
                        // at some level, so clearing every location does not reload batches.
                        if (AtividadeLancamento.Localizacoes.Any() ||
                            AtividadeLancamento.Localizacoessub.Any() ||
                            AtividadeLancamento.Localizacoesespecifica.Any())
                        {
                            await LoadLotesByLocalizacao(true);
                        }
                    }

                    ReadingQrCode = false;
                }
                catch (Exception ex)
                {
                    // After the log and the alert, control falls through to the final reset, so
                    // the flag is cleared on failure too.
                    LogCrash(ex, MethodBase.GetCurrentMethod().Name);

                    await DisplayAlert(AppResources.TitleQRCode, ex.Message, AppResources.Ok);
                }
            }
            else
            {
                await DisplayAlert(AppResources.TitleQRCode, AppResources.QRCodeNaoReconhecido, AppResources.Ok);
            }

            // This reset is what clears the flag after the blank-code alert and after the catch
            // block.
            ReadingQrCode = false;
        }

        /// <summary>
        /// Returns with no change while the page is in editing mode, while no activity is chosen
        /// (IdAtividade 0), or while no batch link is selected.
        /// </summary>
        private async Task UpdateScreenCicloProdutivo()
        {
            try
            {
                if (_editing || AtividadeLancamento.IdAtividade == 0)
                {
                    return;
                }

                if (!AtividadeLancamento.AtividadeLancamentoLotes.Where(i => i.IsSelected).Any())
                {
                    return;
                }

                // The activity is loaded only to read AtividadePadrao. Any other kind hides the
                // cycle section and returns without refreshing the display text.
                Atividade atividade = await _atividadeService.GetByIdAsync(AtividadeLancamento.IdAtividade);

                if (atividade.AtividadePadrao == AtividadePadrao.AlteracaoEstagio ||
                    atividade.AtividadePadrao == AtividadePadrao.CicloProdutivo ||
                    atividade.AtividadePadrao == AtividadePadrao.TransplanteDeMudas)
                {
                    // Grouping runs over all batch links, selected or not. For example, batches in
                    // cycles 5, 5 and 7 form two groups, so the user is told and the cycle section
                    // is hidden.
                    if (AtividadeLancamento.AtividadeLancamentoLotes.GroupBy(i => i.Lote.IdCicloProdutivo).Count() > 1)
                    {
                        _deviceActionService.Toast(AppResources.MultiplosCicloProdutivosProximoAutomaticamente, false);
                        await HideAsync(ETableSection.CicloProdutivo);
                    }
                    else
                    {
                        List<CicloProdutivo> cicloProdutivo = new List<CicloProdutivo>();

                        // The distinct product ids of the selected batches are joined with commas;
                        // products 3 and 8 give "3,8". The result is cast with as, so anything
                        // that is not a List arrives as null and is handled like an empty result.
                        cicloProdutivo = await _cicloProdutivoService.GetFullByProdutoAsync(string.Join(",", AtividadeLancamento.AtividadeLancamentoLotes.Where(i => i.IsSelected).GroupBy(i => i.IdProduto).Select(i => i.Key))) as List<CicloProdutivo>;

                        if (cicloProdutivo == null || !cicloProdutivo.Any())
                        {
                            _deviceActionService.Toast(AppResources.MessageLancamentoAtividadeNenhumCicloProdutivoEncontradoParaLoteInformado, false);

                            return;
                        }

                        // The cycle is matched against the cycle of the first batch link in the
                        // list, not the first selected one.
                        CicloProdutivo cicloProdutivoSelecionado = cicloProdutivo.FirstOrDefault(i => i.Id == AtividadeLancamento.AtividadeLancamentoLotes.First().Lote.IdCicloProdutivo);

                        // For a stage change the cycle section is shown with false, and the stage
                        // is the next one after the batch's current stage.
                        if (atividade.AtividadePadrao == AtividadePadrao.AlteracaoEstagio)
                        {
                            AtividadeLancamento.AtividadeLancamentoLocalizacao.IdCicloProdutivo = cicloProdutivoSelecionado.Id;
                            AtividadeLancamento.AtividadeLancamentoLocalizacao.CicloProdutivo = cicloProdutivoSelecionado.Descricao;
                            await ShowAsync(ETableSection.CicloProdutivo, false);

                            IEnumerable<Estagio> estagios = await _estagioService.GetAllByCicloProdutivoAsync(cicloProdutivoSelecionado.Id);

                            // The location history is read for the first selected batch only, and
                            // that batch stands for the whole selection.
                            IEnumerable<LoteLocalizacaoDTO> localizacaoLote = await _loteLocalizacaoService.GetFullByLoteAsync(AtividadeLancamento.AtividadeLancamentoLotes.First(i => i.IsSelected).IdLote);

                            // The next stage is the first one, by Ordem, that comes after the
                            // stage of the batch's latest location record by DataInicial. For
                            // example, if that record's stage has Ordem 2 and the cycle holds
                            // Ordem 1, 2, 3 and 4, the stage with Ordem 3 is chosen. When the
                            // current stage is already the last one, estagio is null: no stage is
                            // suggested and the section asks for one.
                            Estagio estagio = estagios.OrderBy(i => i.Ordem).Where(i => i.Ordem > estagios.FirstOrDefault(j => j.Id == localizacaoLote.OrderByDescending(k => k.DataInicial).FirstOrDefault().IdEstagio).Ordem).FirstOrDefault();

                            AtividadeLancamento.AtividadeLancamentoLocalizacao.IdEstagio = estagio?.Id;
                            AtividadeLancamento.AtividadeLancamentoLocalizacao.Estagio = estagio?.Descricao;
                            await ShowAsync(ETableSection.Estagio, true);
                        }
                        else if (atividade.AtividadePadrao == AtividadePadrao.CicloProdutivo || atividade.AtividadePadrao == AtividadePadrao.TransplanteDeMudas)
                        {
                            // For productive cycle and transplant activities, the cycle section is
                            // shown with true, and the stage is reset to the start of the cycle.
                            AtividadeLancamento.AtividadeLancamentoLocalizacao.IdCicloProdutivo = cicloProdutivoSelecionado.Id;
                            AtividadeLancamento.AtividadeLancamentoLocalizacao.CicloProdutivo = cicloProdutivoSelecionado.Descricao;
                            await ShowAsync(ETableSection.CicloProdutivo, true);

                            IEnumerable<Estagio> estagios = await _estagioService.GetAllByCicloProdutivoAsync(cicloProdutivoSelecionado.Id);

                            // With no stages, the alert reuses the no-cycle message, the stage
                            // section is hidden, and the method returns before the display text
                            // refresh.
                            if (estagios == null || !estagios.Any())
                            {
                                await DisplayAlert(AppResources.Atencao, AppResources.MessageLancamentoAtividadeNenhumCicloProdutivoEncontradoParaLoteInformado, AppResources.Ok);
                                await HideAsync(ETableSection.Estagio);

                                return;
                            }

                            // The lowest Ordem wins; a cycle holding Ordem 1 to 4 yields the stage
                            // with Ordem 1.
                            Estagio estagio = estagios.OrderBy(i => i.Ordem).FirstOrDefault();

                            AtividadeLancamento.AtividadeLancamentoLocalizacao.IdEstagio = estagio.Id;
                            AtividadeLancamento.AtividadeLancamentoLocalizacao.Estagio = estagio.Descricao;
                            await ShowAsync(ETableSection.Estagio, true);
                        }
                    }
                }
                else
                {
                    await HideAsync(ETableSection.CicloProdutivo);

                    return;
                }

                // UpdateDisplayText returns the entry, which is assigned back so display strings
                // reflect the new cycle and stage. This is reached after the multiple-cycles
                // branch and after either stage branch completes.
                AtividadeLancamento = Utilities.Helpers.AtividadeLancamento.UpdateDisplayText(AtividadeLancamento);
            }
            catch (Exception ex)
            {
                // Errors are shown as a toast and logged, and are not rethrown, so the calling
                // section update continues.
                _deviceActionService.Toast(ex.Message, false);

                LogCrash(ex, MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}
