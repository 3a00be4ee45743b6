/*
 * Handles the taps, button clicks and page lifecycle of the activity entry form, writing each
 * choice into the AtividadeLancamento entry. Each picker handler sets its own flag before its
 * first await and clears it afterwards, so a repeated tap while a load or picker is pending is
 * ignored. Pickers are opened through Utilities.Helpers.List, and their confirm callbacks copy
 * either the chosen items or the selected row's id and description onto the entry, then call
 * UpdateScreenAsync for the matching ETableSection. The *_OnAdd handlers do nothing while
 * _dontrefreshscreen is set; otherwise they refresh one section or only the display text, and
 * after an origin-location change they also reload the lots. OnAppearing loads or resumes the
 * entry only on first appearance and then sets the binding context; save, cancel and photo
 * failures go to LogCrash.
 */
using FFImageLoading.Transformations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Resources;
using Plugin.Iconize.Forms;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Utilities.Helpers;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Views.List;
using Xamarin.Forms.Xaml;

namespace FENLEVIA.App.Views
{
   public partial class LancamentoAtividadePage : ContentPage, ICrash
   {

      #region Events / Actions

      /// <summary>
      /// Opens the lot picker for the entry. On confirm, the entry keeps only the lots marked
      /// selected, unlike the worker and equipment pickers, which keep every row.
      /// </summary>
      private async void TextCellLote_Tapped(object sender, EventArgs e)
      {
         // The flag is set before any await, so a second tap during the lot load or while the
         // picker is open returns here. It is cleared only when the picker call returns.
         if (_lote_Tapped)
            return;

         _lote_Tapped = true;

         // When no origin location is chosen at any of the three levels, the lots are loaded with
         // false before the picker opens; with a location chosen, the location handlers have
         // already loaded them.
         if (!AtividadeLancamento.Localizacoes.Any() &&
             !AtividadeLancamento.Localizacoessub.Any() &&
             !AtividadeLancamento.Localizacoesespecifica.Any())
            await LoadLotesByLocalizacao(false);

         // The current lots are passed with the selected ones first, then by IdLote, because
         // OrderBy(!IsSelected) sorts false before true. Example: lots 5 (selected), 2 and 9
         // (selected) are listed as 5, 9, 2. The three flags come from the chosen Atividade:
         // InformarMovimento, the negation of InformarLeituraDeMovimentoPorQrCode, and whether its
         // AtividadePadrao is Plantio.
         await Utilities.Helpers.List.CallMultipleSelectableListLoteAsync((o, args) =>
         {
            // The entry's lot list is rebuilt from the page's items rather than merged, so lots
            // left unselected in the picker are dropped from the entry.
            AtividadeLancamento.AtividadeLancamentoLotes.Clear();
            AtividadeLancamento.AtividadeLancamentoLotes.AddRange(((MultipleSelectableListLotePage)o).Items.Where(i => i.IsSelected));
         },
         AtividadeLancamento.AtividadeLancamentoLotes.OrderBy(i => !i.IsSelected).ThenBy(i => i.IdLote),
         AtividadeLancamento.Atividade.InformarMovimento,
         !AtividadeLancamento.Atividade.InformarLeituraDeMovimentoPorQrCode,
         AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.Plantio);

         _lote_Tapped = false;
      }

      /// <summary>
      /// Reloads the products behind a loading indicator, then opens the product picker on the
      /// entry's own product list.
      /// </summary>
      private async void TextCellProduto_Tapped(object sender, EventArgs e)
      {
         if (_produto_Tapped)
            return;

         _produto_Tapped = true;

         // The loading indicator wraps only LoadprodutosAsync; it is hidden before the picker page
         // opens.
         await _deviceActionService.ShowLoadingAsync(AppResources.LoadingProdutos);
         await LoadprodutosAsync(false);
         await _deviceActionService.HideLoadingAsync();

         // On confirm, the product list is cleared and refilled with only the items marked
         // selected on the page.
         await Utilities.Helpers.List.CallMultipleSelectableListProdutoAsync((o, args) =>
         {
            AtividadeLancamento.AtividadeLancamentoProdutos.Clear();
            var selectableListProdutoPage = (MultipleSelectableListProdutoPage)o;
            var items = selectableListProdutoPage.Items;
            AtividadeLancamento.AtividadeLancamentoProdutos.AddRange(items.Where(i => i.IsSelected));
         }, AtividadeLancamento.AtividadeLancamentoProdutos);

         _produto_Tapped = false;
      }

      /// <summary>
      /// When no product is selected, only the display text is refreshed; otherwise the product
      /// section is rebuilt.
      /// </summary>
      private async void AtividadeLancamentoProdutos_OnAdd(object sender, EventArgs e)
      {
         if (_dontrefreshscreen)
            return;

         if (!AtividadeLancamento.AtividadeLancamentoProdutos.Where(i => i.IsSelected).Any())
            AtividadeLancamento.UpdateDisplayText();
         else
            await UpdateScreenAsync(ETableSection.Produto, false);
      }

      private async void TextCellRequisicao_Tapped(object sender, EventArgs e)
      {
         if (_requisicao_tapped)
            return;

         _requisicao_tapped = true;

         // A multi-select picker over the requisition service, starting from the entry's current
         // requisitions. The page wraps each row, so .Item unwraps the chosen requisitions before
         // they go to UpdateLancamentoAtividadeProperty.
         await Utilities.Helpers.List.CallMultipleSelectableListAsync(_requisicaoService, (o, args) =>
         {
            UpdateLancamentoAtividadeProperty
            (
               ((MultipleSelectableListPage<Requisicao>)o).SelectedItems.Select(i => i.Item).ToExtendedList()
            );
         }, AtividadeLancamento.Requisicoes);

         _requisicao_tapped = false;
      }

      private async void Requisicaos_OnAdd(object sender, EventArgs e)
      {
         if (_dontrefreshscreen)
            return;

         await UpdateScreenAsync(ETableSection.Requisicoes, false);
      }

      /// <summary>
      /// Picks one company. Its list is fetched before the picker opens and passed in, together
      /// with a true flag, instead of being left to the service.
      /// </summary>
      private async void TextCellNovaEmpresa_Tapped(object sender, EventArgs e)
      {
         if (_novaEmpresa_Tapped)
            return;

         _novaEmpresa_Tapped = true;

         var itens = await _empresaService.GetAllAsync();

         await Utilities.Helpers.List.CallSingleSelectableListAsync(_empresaService,
            async (o, args) =>
            {
               // The picker callback receives the ListView as sender, and its SelectedItem is the
               // chosen row; this holds for every single-select handler in this class.
               var empresa = (Empresa)((Xamarin.Forms.ListView)o).SelectedItem;
               AtividadeLancamento.NovaEmpresa = empresa.Id;
               AtividadeLancamento.NovaEmpresaDescricao = empresa.Descricao;

               // Only the NovaEmpresa section is refreshed; the rest of the form is left as it is.
               await UpdateScreenAsync(ETableSection.NovaEmpresa, false);

            }, itens, true);

         _novaEmpresa_Tapped = false;
      }

      private async void TextCellAtividade_Tapped(object sender, EventArgs e)
      {
         if (_atividadeTapped)
            return;

         _atividadeTapped = true;

         // Picks one activity from the list the activity service supplies. The chosen Atividade
         // replaces the entry's activity as a whole object, not only its id.
         await Utilities.Helpers.List.CallSingleSelectableListAsync(_atividadeService,
            async (o, args) =>
            {
               var atividade = (Atividade)((Xamarin.Forms.ListView)o).SelectedItem;
               AtividadeLancamento.Atividade = atividade;

               // true: the activity has just changed, so its default workers, equipment and
               // products are loaded.
               await UpdateScreenAsync(ETableSection.Atividade, true);
            });

         _atividadeTapped = false;
      }

      private async void TextCellFuncionario_Tapped(object sender, EventArgs e)
      {
         if (_funcionario_Tapped)
            return;

         _funcionario_Tapped = true;

         // The picker shows every worker row of the entry and marks the chosen ones on the rows
         // themselves, so all rows are kept on confirm.
         await Utilities.Helpers.List.CallMultipleSelectableListFuncionarioAsync((o, args) =>
         {
            UpdateLancamentoAtividadeProperty(((MultipleSelectableListFuncionarioPage)o).Items.ToExtendedList());
         }, AtividadeLancamento.AtividadeLancamentoFuncionarios);

         _funcionario_Tapped = false;
      }

      /// <summary>
      /// Refreshes the worker section when the worker list changes, except while _dontrefreshscreen
      /// is set.
      /// </summary>
      private async void Funcionarios_OnAdd(object sender, EventArgs e)
      {
         if (_dontrefreshscreen)
            return;

         await UpdateScreenAsync(ETableSection.Funcionario, false);
      }

      private async void TextCellMef_Tapped(object sender, EventArgs e)
      {
         if (_mef_Tapped)
            return;

         _mef_Tapped = true;

         // As with workers, every equipment row is kept and carries its own selection.
         await Utilities.Helpers.List.CallMultipleSelectableListMefAsync((o, args) =>
         {
            UpdateLancamentoAtividadeProperty(((MultipleSelectableListMefPage)o).Items.ToExtendedList());
         }, AtividadeLancamento.AtividadeLancamentoMefs);

         _mef_Tapped = false;
      }

      private async void Mefs_OnAdd(object sender, EventArgs e)
      {
         if (_dontrefreshscreen)
            return;

         await UpdateScreenAsync(ETableSection.Mef, false);
      }

      private async void TextCellLocalizacao_Tapped(object sender, EventArgs e)
      {
         if (_localizacao_Tapped)
            return;

         _localizacao_Tapped = true;

         // Multi-select over all origin locations. Only the chosen rows, unwrapped through .Item,
         // are stored on the entry.
         await Utilities.Helpers.List.CallMultipleSelectableListAsync(_serviceLocalizacao, (o, args) =>
         {
            UpdateLancamentoAtividadeProperty
            (
               ((MultipleSelectableListPage<Localizacao>)o).SelectedItems.Select(i => i.Item).ToExtendedList()
            );
         }, AtividadeLancamento.Localizacoes);

         _localizacao_Tapped = false;
      }

      private async void Localizacoes_OnAdd(object sender, EventArgs e)
      {
         if (_dontrefreshscreen)
            return;

         // With no origin location left, only the display text is refreshed.
         if (!AtividadeLancamento.Localizacoes.Any())
         {
            AtividadeLancamento.UpdateDisplayText();
            return;
         }

         // As after a scanned location: the section is refreshed, then the lots at the chosen
         // places are loaded, selected.
         await UpdateScreenAsync(ETableSection.LocalizacaoOrigem, false);
         await LoadLotesByLocalizacao(true);
      }

      private async void TextCellLocalizacaoSub_Tapped(object sender, EventArgs e)
      {
         if (_localizacaoSub_Tapped)
            return;

         _localizacaoSub_Tapped = true;

         // Only the sub-locations of the chosen origin locations are offered.
         var itens = await _localizacaoSubService.GetFullByLocalizacaoAsync(string.Join(",", AtividadeLancamento.Localizacoes.Select(i => i.Id)));

         // The prefetched sub-locations are passed as the list to show, and the entry's current
         // sub-locations are passed as the starting selection.
         await Utilities.Helpers.List.CallMultipleSelectableListAsync(_localizacaoSubService, (o, args) =>
         {
            UpdateLancamentoAtividadeProperty
            (
               ((MultipleSelectableListPage<LocalizacaoSub>)o).SelectedItems.Select(i => i.Item).ToExtendedList()
            );
         }, AtividadeLancamento.Localizacoessub, itens);

         _localizacaoSub_Tapped = false;
      }

      /// <summary>
      /// Mirrors Localizacoes_OnAdd at the sub-location level: with none left, only the display
      /// text is refreshed; otherwise the section is refreshed and the lots are reloaded as
      /// selected.
      /// </summary>
      private async void LocalizacoesSub_OnAdd(object sender, EventArgs e)
      {
         if (_dontrefreshscreen)
            return;

         if (!AtividadeLancamento.Localizacoessub.Any())
         {
            AtividadeLancamento.UpdateDisplayText();
            return;
         }

         await UpdateScreenAsync(ETableSection.LocalizacaoSubOrigem, false);
         await LoadLotesByLocalizacao(true);
      }

      private async void TextCellLocalizacaoEspecifica_Tapped(object sender, EventArgs e)
      {
         if (_localizacaoEspecifica_Tapped)
            return;

         _localizacaoEspecifica_Tapped = true;

         // Only the specific locations under the chosen sub-locations are offered, with their ids
         // joined by commas as for the sub-locations.
         var itens = await _localizacaoEspecificaService.GetFullByLocalizacaoSubAsync(string.Join(",", AtividadeLancamento.Localizacoessub.Select(i => i.Id)));

         await Utilities.Helpers.List.CallMultipleSelectableListAsync(_localizacaoEspecificaService, (o, args) =>
         {
            UpdateLancamentoAtividadeProperty
            (
               ((MultipleSelectableListPage<LocalizacaoEspecifica>)o).SelectedItems.Select(i => i.Item).ToExtendedList()
            );
         }, AtividadeLancamento.Localizacoesespecifica, itens);

         _localizacaoEspecifica_Tapped = false;
      }

      /// <summary>
      /// The same pattern at the specific-location level, which refreshes the
      /// LocalizacaoEspecificaOrigem section before reloading the lots.
      /// </summary>
      private async void LocalizacoesEspecifica_OnAdd(object sender, EventArgs e)
      {
         if (_dontrefreshscreen)
            return;

         if (!AtividadeLancamento.Localizacoesespecifica.Any())
         {
            AtividadeLancamento.UpdateDisplayText();
            return;
         }

         await UpdateScreenAsync(ETableSection.LocalizacaoEspecificaOrigem, false);
         await LoadLotesByLocalizacao(true);
      }

      private async void AtividadeLancamentoLotes_OnAdd(object sender, EventArgs e)
      {
         if (_dontrefreshscreen)
            return;

         // With no selected lot, only the display text is refreshed, not the lot section.
         if (!AtividadeLancamento.AtividadeLancamentoLotes.Where(i => i.IsSelected).Any())
            AtividadeLancamento.UpdateDisplayText();
         else
            await UpdateScreenAsync(ETableSection.Lote, false);
      }

      /// <summary>
      /// Destination choices are single-select, and they write onto AtividadeLancamentoLocalizacao,
      /// not onto the origin location lists.
      /// </summary>
      private async void TextCellLocalizacaoDestino_Tapped(object sender, EventArgs e)
      {
         if (_localizacaoDestino_Tapped)
            return;

         _localizacaoDestino_Tapped = true;

         await Utilities.Helpers.List.CallSingleSelectableListAsync(_serviceLocalizacao,
            async (o, args) =>
            {
               var localizacao = (Localizacao)((Xamarin.Forms.ListView)o).SelectedItem;
               // The id and the description are both copied, so the cell text can be shown without
               // a further lookup.
               AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacao = localizacao.Id;
               AtividadeLancamento.AtividadeLancamentoLocalizacao.Localizacao = localizacao.Descricao;

               await UpdateScreenAsync(ETableSection.LocalizacaoDestino, false);
            });

         _localizacaoDestino_Tapped = false;
      }

      private async void TextCellLocalizacaoSubDestino_Tapped(object sender, EventArgs e)
      {
         if (_localizacaoSubDestino_Tapped)
            return;

         _localizacaoSubDestino_Tapped = true;

         // Only the sub-locations of the destination location are offered.
         var itens = await _localizacaoSubService.GetFullByLocalizacaoAsync(AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacao);

         await Utilities.Helpers.List.CallSingleSelectableListAsync(_localizacaoSubService,
            async (o, args) =>
            {
               var localizacaoSub = (LocalizacaoSub)((Xamarin.Forms.ListView)o).SelectedItem;
               AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacaoSub = localizacaoSub.Id;
               AtividadeLancamento.AtividadeLancamentoLocalizacao.LocalizacaoSub = localizacaoSub.Descricao;

               await UpdateScreenAsync(ETableSection.LocalizacaoSubDestino, false);
            }, itens);

         _localizacaoSubDestino_Tapped = false;
      }

      private async void TextCellLocalizacaoEspecificaDestino_Tapped(object sender, EventArgs e)
      {
         if (_localizacaoEspecificaDestino_Tapped)
            return;

         _localizacaoEspecificaDestino_Tapped = true;

         // Only the specific locations of the destination sub-location are offered.
         var itens = await _localizacaoEspecificaService.GetFullByLocalizacaoSubAsync(AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacaoSub.GetValueOrDefault());

         await Utilities.Helpers.List.CallSingleSelectableListAsync(_localizacaoEspecificaService,
            async (o, args) =>
            {
               var localizacaoEspecifica = (LocalizacaoEspecifica)((Xamarin.Forms.ListView)o).SelectedItem;
               AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacaoEspecifica = localizacaoEspecifica.Id;
               AtividadeLancamento.AtividadeLancamentoLocalizacao.LocalizacaoEspecifica = localizacaoEspecifica.Descricao;

               await UpdateScreenAsync(ETableSection.LocalizacaoEspecificaDestino, false);
            }, itens);

         _localizacaoEspecificaDestino_Tapped = false;
      }

      private async void TextCellCicloProdutivo_Tapped(object sender, EventArgs e)
      {
         if (_cicloProdutivo_Tapped)
            return;

         _cicloProdutivo_Tapped = true;

         // The productive cycle is stored on AtividadeLancamentoLocalizacao, and
         // TextCellEstagio_Tapped reads it back as the filter for the stages.
         await Utilities.Helpers.List.CallSingleSelectableListAsync(_cicloProdutivoService,
            async (o, args) =>
            {
               var cicloProdutivo = (CicloProdutivo)((Xamarin.Forms.ListView)o).SelectedItem;
               AtividadeLancamento.AtividadeLancamentoLocalizacao.IdCicloProdutivo = cicloProdutivo.Id;
               AtividadeLancamento.AtividadeLancamentoLocalizacao.CicloProdutivo = cicloProdutivo.Descricao;

               await UpdateScreenAsync(ETableSection.CicloProdutivo, false);
            });

         _cicloProdutivo_Tapped = false;
      }

      private async void TextCellEstagio_Tapped(object sender, EventArgs e)
      {
         if (_estagio_Tapped)
            return;

         _estagio_Tapped = true;

         // Only the stages of the chosen productive cycle are offered.
         var itens = await _estagioService.GetAllByCicloProdutivoAsync(AtividadeLancamento.AtividadeLancamentoLocalizacao.IdCicloProdutivo.GetValueOrDefault());

         await Utilities.Helpers.List.CallSingleSelectableListAsync(_estagioService,
            async (o, args) =>
            {
               var estagio = (Estagio)((Xamarin.Forms.ListView)o).SelectedItem;
               AtividadeLancamento.AtividadeLancamentoLocalizacao.IdEstagio = estagio.Id;
               AtividadeLancamento.AtividadeLancamentoLocalizacao.Estagio = estagio.Descricao;

               await UpdateScreenAsync(ETableSection.Estagio, false);
            }, itens);

         _estagio_Tapped = false;
      }

      private async void TextCellDescarteMotivo_Tapped(object sender, EventArgs e)
      {
         if (_descarteMotivo_Tapped)
            return;

         _descarteMotivo_Tapped = true;

         // Picks one discard reason and stores its id and description directly on the entry.
         await Utilities.Helpers.List.CallSingleSelectableListAsync(_descarteMotivoService,
            async (o, args) =>
            {
               var descarteMotivo = (DescarteMotivo)((Xamarin.Forms.ListView)o).SelectedItem;
               AtividadeLancamento.IdDescarteMotivo = descarteMotivo.Id;
               AtividadeLancamento.DescarteMotivo = descarteMotivo.Descricao;

               await UpdateScreenAsync(ETableSection.DescarteMotivo, false);
            });

         _descarteMotivo_Tapped = false;
      }

      private async void TextCellAlvo_Tapped(object sender, EventArgs e)
      {
         if (_alvo_Tapped)
            return;

         _alvo_Tapped = true;

         // The chosen target's IdAlvo is used later by TextCellAvaliacao_Tapped to filter the
         // assessments.
         await Utilities.Helpers.List.CallSingleSelectableListAsync(_alvoService,
            async (o, args) =>
            {
               var alvo = (Alvo)((Xamarin.Forms.ListView)o).SelectedItem;
               AtividadeLancamento.IdAlvo = alvo.Id;
               AtividadeLancamento.Alvo = alvo.Descricao;

               await UpdateScreenAsync(ETableSection.Alvo, false);
            });

         _alvo_Tapped = false;
      }

      private async void TextCellAvaliacao_Tapped(object sender, EventArgs e)
      {
         if (_avaliacao_Tapped)
            return;

         _avaliacao_Tapped = true;

         // Only the assessments of the chosen target are offered.
         var itens = await _alvoAvaliacaoService.GetAllByIdAlvoAsync(AtividadeLancamento.IdAlvo.GetValueOrDefault());

         await Utilities.Helpers.List.CallSingleSelectableListAsync(_alvoAvaliacaoService,
            async (o, args) =>
            {
               var avaliacao = (AlvoAvaliacao)((Xamarin.Forms.ListView)o).SelectedItem;
               AtividadeLancamento.IdAlvoAvaliacao = avaliacao.Id;
               AtividadeLancamento.Avaliacao = avaliacao.Descricao;

               await UpdateScreenAsync(ETableSection.Avaliacao, false);
            }, itens);

         _avaliacao_Tapped = false;
      }

      /// <summary>
      /// The permission check runs before the re-entry flag, so a failed check returns without
      /// setting the flag.
      /// </summary>
      private async void ButtonCancel_Clicked(object sender, EventArgs e)
      {
         if (!PermissionHelper.CheckImagePhotoPermission())
            return;

         if (_buttonCancel)
            return;

         _buttonCancel = true;

         // CancelAtividadeAsync is called with false. Any exception is logged, and the flag is
         // cleared after the catch, so the button works again even after a failure.
         try
         {
            await CancelAtividadeAsync(false);
         }
         catch (Exception ex)
         {
            LogCrash(ex, nameof(ButtonCancel_Clicked));
         }

         _buttonCancel = false;
      }

      private async void ButtonPhoto_Clicked(object sender, EventArgs e)
      {
         if (!PermissionHelper.CheckImagePhotoPermission())
            return;

         if (_buttonPhoto)
            return;

         _buttonPhoto = true;

         try
         {
            var id = AtividadeLancamento.Id;

            // A photo is stored against the entry's Id, so an entry that has not been saved yet
            // cannot take one. The flag is cleared here because this early return skips the reset
            // at the end.
            if (string.IsNullOrEmpty(id))
            {
               await DisplayAlert(AppResources.Atencao, AppResources.MensagemSaveAntes, AppResources.Ok);
               _buttonPhoto = false;
               return;
            }

            await Imagem.TakePicture(_imageService, _fileService, id, _deviceActionService, _settings);

            // Forces a blocking collection of every generation once the picture has been taken.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
         }
         catch (Exception ex)
         {
            LogCrash(ex, nameof(ButtonPhoto_Clicked));
         }
         _buttonPhoto = false;
      }

      /// <summary>
      /// The user's save calls SaveAtividadeAsync with false, while OnAppearing saves the draft
      /// with true. Failures are logged, and the flag is always cleared afterwards.
      /// </summary>
      private async void ButtonSave_Clicked(object sender, EventArgs e)
      {
         if (_saveClicked)
            return;

         _saveClicked = true;

         try
         {
            await SaveAtividadeAsync(false);
         }
         catch (Exception ex)
         {
            LogCrash(ex, nameof(ButtonSave_Clicked));
         }
         _saveClicked = false;
      }

      protected override async void OnAppearing()
      {
         base.OnAppearing();

         // _firstLoad limits the loading to the first appearance of this page instance; returning
         // to the page later only runs base.OnAppearing.
         if (_firstLoad)
         {
            _firstLoad = false;

            #region Edit Atividade

            if (_editing)
            {
               // _save is held false while the edited entry is shown and its stored row is
               // dropped, and it is set back to true just before the draft save.
               _save = false;

               await _deviceActionService.ShowLoadingAsync(AppResources.LoadingAtividadeLancamento);

               // false here means the edited entry's own workers, equipment and products are
               // shown, not the activity's defaults.
               await UpdateScreenAsync(ETableSection.Atividade, false);

               await JustCancelAtividadeAsync();

               _editing = false;

               _save = true;

               // Records this entry's Id as the current entry before the draft is written.
               await UpdateCurrentLancamentoAtividadeId(AtividadeLancamento.Id);

               // The stored row is gone, so the entry is kept as the draft at once: leaving the
               // form before any section changes does not lose it.
               await SaveAtividadeAsync(true);

               await _deviceActionService.HideLoadingAsync();
            }
            else
            {
               // The inverse of the edit path: _editing is held true while an open entry is looked
               // up, and _save stays false until the lookup ends.
               _save = false;
               _editing = true;

               // _settings_salvarAndamento is set before the lookup, and OnBackButtonPressed reads
               // it later to leave without asking.
               _settings_salvarAndamento = true;

               #region Busca uma atividade em aberto

               await GetCurrentLancamentoAtividade();

               #endregion

               _editing = false;
               _save = true;
            }

            #endregion
            // The binding context is set only after the entry has been loaded or resumed, so the
            // bindings read the final entry.
            BindingContext = AtividadeLancamento;
         }
      }

      protected override bool OnBackButtonPressed()
      {
         bool back = true;

         // The menu refresh, the question and the navigation to HomePage all run in work queued on
         // the main thread.
         Device.BeginInvokeOnMainThread(async () =>
         {
            App.RefreshMenuPage();

            // && binds tighter than ||, so the user leaves without being asked when an activity
            // with a nonzero Id is chosen, or when _settings_salvarAndamento is set.
            if (AtividadeLancamento.Atividade != null && AtividadeLancamento.Atividade.Id != 0 || _settings_salvarAndamento)
            {
               back = true;
               await App.MenuNavigateNewPage(new HomePage());
            }
            else
            {
               var response =
                  await DisplayAlert(AppResources.Atencao, AppResources.MensagemAtividadeEmAndamentoDesejaSair,
                     AppResources.Sim, AppResources.Nao);

               // Answering Nao keeps the user on the form; Sim goes to HomePage.
               if (!response)
               {
                  back = false;
               }
               else
               {
                  back = true;
                  await App.MenuNavigateNewPage(new HomePage());
               }
            }
         });

         // When no activity has been chosen (null or Id 0), the current entry id is cleared
         // without awaiting the call.
         if (back && (AtividadeLancamento.Atividade == null || AtividadeLancamento.Atividade?.Id == 0))
            UpdateCurrentLancamentoAtividadeId(null).ConfigureAwait(false);

         return back;
      }

      /// <summary>
      /// Implements ICrash by logging under the runtime type name, for example
      /// "LancamentoAtividadePage", with the calling handler's name as the subcategory.
      /// </summary>
      public void LogCrash(Exception e, string subCategory) => Crash.Log(e, GetType().Name, subCategory);

      /// <summary>
      /// Sets the final time to the current time, but only when the entry starts today and the user
      /// has not set a final time.
      /// </summary>
      private bool AtualizarHoraFinal()
      {
         if (AtividadeLancamento.DataInicial.Date == DateTime.Now.Date && !_horaFinalInformada)
         {
            var agora = DateTime.Now;
            // Whole seconds only: a time of 14:35:12.678 becomes 14:35:12. The same value is
            // written to the entry and to the time picker so that they match.
            var horaFinal = new TimeSpan(agora.Hour, agora.Minute, agora.Second);
            AtividadeLancamento.HoraFinal = horaFinal;
            TimePickerCellHoraFinal.TimePicker.Time = horaFinal;
         }

         // Returns true in every case.
         return true;
      }
      #endregion
   }
}
