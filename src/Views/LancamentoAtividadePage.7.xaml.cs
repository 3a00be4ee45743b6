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
      /// These handlers are async void, so each flag drops repeat taps while its picker is still
      /// open.
      /// </summary>
      private async void TextCellLote_Tapped(object sender, EventArgs e)
      {
         if (_lote_Tapped)
            return;

         _lote_Tapped = true;

         // Lots are loaded only when none of the three location lists has entries.
         if (!AtividadeLancamento.Localizacoes.Any() &&
             !AtividadeLancamento.Localizacoessub.Any() &&
             !AtividadeLancamento.Localizacoesespecifica.Any())
            await LoadLotesByLocalizacao(false);

         await Utilities.Helpers.List.CallMultipleSelectableListLoteAsync((o, args) =>
         {
            // On confirm, the lot list is replaced by exactly what is selected on the picker page.
            AtividadeLancamento.AtividadeLancamentoLotes.Clear();
            AtividadeLancamento.AtividadeLancamentoLotes.AddRange(((MultipleSelectableListLotePage)o).Items.Where(i => i.IsSelected));
         },
         AtividadeLancamento.AtividadeLancamentoLotes.OrderBy(i => !i.IsSelected).ThenBy(i => i.IdLote),
         AtividadeLancamento.Atividade.InformarMovimento,
         !AtividadeLancamento.Atividade.InformarLeituraDeMovimentoPorQrCode,
         AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.Plantio);

         _lote_Tapped = false;
      }

      private async void TextCellProduto_Tapped(object sender, EventArgs e)
      {
         if (_produto_Tapped)
            return;

         _produto_Tapped = true;

         await _deviceActionService.ShowLoadingAsync(AppResources.LoadingProdutos);
         await LoadprodutosAsync(false);
         await _deviceActionService.HideLoadingAsync();

         await Utilities.Helpers.List.CallMultipleSelectableListProdutoAsync((o, args) =>
         {
            AtividadeLancamento.AtividadeLancamentoProdutos.Clear();
            var selectableListProdutoPage = (MultipleSelectableListProdutoPage)o;
            var items = selectableListProdutoPage.Items;
            AtividadeLancamento.AtividadeLancamentoProdutos.AddRange(items.Where(i => i.IsSelected));
         }, AtividadeLancamento.AtividadeLancamentoProdutos);

         _produto_Tapped = false;
      }

      private async void AtividadeLancamentoProdutos_OnAdd(object sender, EventArgs e)
      {
         // While _dontrefreshscreen is set, collection changes do not trigger a screen refresh.
         if (_dontrefreshscreen)
            return;

         // With no selected product, only the display text is refreshed, not the product section.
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

      private async void TextCellNovaEmpresa_Tapped(object sender, EventArgs e)
      {
         if (_novaEmpresa_Tapped)
            return;

         _novaEmpresa_Tapped = true;

         var itens = await _empresaService.GetAllAsync();

         await Utilities.Helpers.List.CallSingleSelectableListAsync(_empresaService,
            async (o, args) =>
            {
               var empresa = (Empresa)((Xamarin.Forms.ListView)o).SelectedItem;
               AtividadeLancamento.NovaEmpresa = empresa.Id;
               AtividadeLancamento.NovaEmpresaDescricao = empresa.Descricao;

               await UpdateScreenAsync(ETableSection.NovaEmpresa, false);

            }, itens, true);

         _novaEmpresa_Tapped = false;
      }

      private async void ButtonCancel_Clicked(object sender, EventArgs e)
      {
         // The permission check runs before the guard, so a denied check leaves the flag
         // untouched.
         if (!PermissionHelper.CheckImagePhotoPermission())
            return;

         if (_buttonCancel)
            return;

         _buttonCancel = true;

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

            // A photo is tied to the entry id, so the entry must be saved once before a photo can
            // be taken.
            if (string.IsNullOrEmpty(id))
            {
               await DisplayAlert(AppResources.Atencao, AppResources.MensagemSaveAntes, AppResources.Ok);
               // This return leaves the try block before the reset at the end of the method, so
               // the flag is cleared here.
               _buttonPhoto = false;
               return;
            }

            await Imagem.TakePicture(_imageService, _fileService, id, _deviceActionService, _settings);

            // Forces a full blocking collection after each photo.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
         }
         catch (Exception ex)
         {
            LogCrash(ex, nameof(ButtonPhoto_Clicked));
         }
         _buttonPhoto = false;
      }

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

         // _firstLoad makes this block run only on the first appearance, not on returns from the
         // picker pages this one opens.
         if (_firstLoad)
         {
            _firstLoad = false;

            #region Edit Atividade

            if (_editing)
            {
               _save = false;

               await _deviceActionService.ShowLoadingAsync(AppResources.LoadingAtividadeLancamento);

               await UpdateScreenAsync(ETableSection.Atividade, false);

               await JustCancelAtividadeAsync();

               _editing = false;

               _save = true;

               await UpdateCurrentLancamentoAtividadeId(AtividadeLancamento.Id);

               await _deviceActionService.HideLoadingAsync();
            }
            else
            {
               // _save stays false and _editing true while an open entry is looked up and loaded,
               // then both flip back.
               _save = false;
               _editing = true;

               _settings_salvarAndamento = true;

               #region Busca uma atividade em aberto

               await GetCurrentLancamentoAtividade();

               #endregion

               _editing = false;
               _save = true;
            }

            #endregion
            // The binding context is assigned only after loading finishes, so bindings first see
            // the loaded entry.
            BindingContext = AtividadeLancamento;
         }
      }

      protected override bool OnBackButtonPressed()
      {
         bool back = true;

         // The queued lambda runs on the main thread after this override has already returned its
         // value.
         Device.BeginInvokeOnMainThread(async () =>
         {
            App.RefreshMenuPage();

            // && binds tighter than ||, so this leaves without asking when either a chosen
            // activity with a nonzero Id exists or _settings_salvarAndamento is set. Otherwise the
            // user is asked before leaving.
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

         // Clears the stored current entry id only when no activity was chosen. The call is not
         // awaited because this override must return synchronously.
         if (back && (AtividadeLancamento.Atividade == null || AtividadeLancamento.Atividade?.Id == 0))
            UpdateCurrentLancamentoAtividadeId(null).ConfigureAwait(false);

         return back;
      }

      public void LogCrash(Exception e, string subCategory) => Crash.Log(e, GetType().Name, subCategory);

      private bool AtualizarHoraFinal()
      {
         // The end time follows the clock only for entries dated today, and only until the user
         // has set it. For example, at 14:05:09 it becomes 14:05:09, with milliseconds dropped.
         if (AtividadeLancamento.DataInicial.Date == DateTime.Now.Date && !_horaFinalInformada)
         {
            var agora = DateTime.Now;
            var horaFinal = new TimeSpan(agora.Hour, agora.Minute, agora.Second);
            AtividadeLancamento.HoraFinal = horaFinal;
            // The picker cell is set directly as well as the model property.
            TimePickerCellHoraFinal.TimePicker.Time = horaFinal;
         }

         // Always returns true, whether or not the time changed.
         return true;
      }
      #endregion
   }
}
