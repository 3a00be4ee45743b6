/*
 * Opens the app's selection list pages and handles what the user confirms on them. Item lists come
 * from the caller or from a service's GetAllAsync. Callers get results through Confirmed handlers.
 * The planning and finished-entry lists instead attach their own handlers. Those handlers refuse
 * to start when the "LancamentoAtividadeCurrent" setting holds a value, since that means an
 * activity entry is already in progress. Otherwise they build the entry, pop the list page and
 * open the entry carousel as a new menu page. Extension methods turn sequences into the app's
 * extended and grouped list types.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Views;
using FENLEVIA.App.Views.List;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FENLEVIA.App.Utilities.Helpers
{
	public static class List
	{
		#region FullPageSelectedListBase
		/// <summary>
		/// Works from the caller's list or the service's full list, marks the items already chosen
		/// and pushes a multi-select page whose confirmation goes to confirmEvent.
		/// </summary>
		public static async Task CallMultipleSelectableListAsync<T>(
			IGetAllBaseService<T> servicebase,
			EventHandler confirmEvent,
			IEnumerable<T> selected = null,
			IEnumerable<T> list = null,
			string idPropertyName = "Id",
			EventHandler<SelectedItemChangedEventArgs> afterItemSelected = null)
			where T : IEntityDescricao
		{
			// At least one source of items is required; with both missing the call throws before
			// any page opens.
			if (list == null && servicebase == null)
				throw new Exception(AppResources.Fail);

			if (list == null)
				list = await servicebase.GetAllAsync();

			var itens = list.ToSelectableItemWrapper();

			if (selected != null)
			{
				foreach (var item in selected)
				{
					foreach (var itemSelectable in itens)
					{
						// Ids are read by reflection through the property named idPropertyName, on
						// each wrapped item's runtime type and on T for each preselected item,
						// then compared with Equals; an Id of 5 in selected marks the wrapper
						// whose Id is 5. Every preselected item is checked against every wrapper.
						var idItem = itemSelectable.Item.GetType().GetProperty(idPropertyName)?.GetValue(itemSelectable.Item);
						var idInputFilter = typeof(T).GetProperty(idPropertyName)?.GetValue(item);
						if (idItem.Equals(idInputFilter))
						{
							itemSelectable.IsSelected = true;
						}
					}
				}
			}

			var list2 = new MultipleSelectableListPage<T>(GetTitle(typeof(T)), itens, idPropertyName: idPropertyName);
			// Removing the handler before adding it leaves it attached exactly once.
			list2.Confirmed -= confirmEvent;
			list2.Confirmed += confirmEvent;
			list2.AfterItemSelected -= afterItemSelected;
			list2.AfterItemSelected += afterItemSelected;
			await App.NavigatePushAsync(list2);
		}

		public static async Task CallMultipleSelectableListProdutoAsync(EventHandler afterSelected, ExtendedList<AtividadeLancamentoProdutoViewModel> list)
		{
			var page = new MultipleSelectableListProdutoPage(AppResources.TitleListaProdutos, list);
			page.Confirmed -= afterSelected;
			page.Confirmed += afterSelected;
			await App.NavigatePushAsync(page);
		}

		public static async Task CallMultipleSelectableListFuncionarioAsync(EventHandler afterSelected, IEnumerable<AtividadeLancamentoFuncionarioViewModel> list)
		{
			var page = new MultipleSelectableListFuncionarioPage(AppResources.TitleListaFuncionarios, list);
			page.Confirmed -= afterSelected;
			page.Confirmed += afterSelected;
			await App.NavigatePushAsync(page);
		}

		public static async Task CallMultipleSelectableListMefAsync(EventHandler afterSelected, IEnumerable<AtividadeLancamentoMefViewModel> list)
		{
			var page = new MultipleSelectableListMefPage(AppResources.TitleListaMefs, list);
			page.Confirmed -= afterSelected;
			page.Confirmed += afterSelected;
			await App.NavigatePushAsync(page);
		}

		public static async Task CallMultipleSelectableListLoteAsync(EventHandler afterSelected, IEnumerable<AtividadeLancamentoLoteViewModel> list, bool showmovimento, bool enableMovimento, bool allowQuantidadeMaior)
		{
			var page = new MultipleSelectableListLotePage(AppResources.TitleListaLotes, list, showmovimento, enableMovimento, allowQuantidadeMaior);
			page.Confirmed -= afterSelected;
			page.Confirmed += afterSelected;
			await App.NavigatePushAsync(page);
		}

		/// <summary>
		/// Same source rules as the multi-select version. popPageOnConfirm and sort go to the page
		/// unchanged.
		/// </summary>
		public static async Task CallSingleSelectableListAsync<T>(IGetAllBaseService<T> servicebase = null, EventHandler afterSelected = null, IEnumerable<T> list = null, bool popPageOnConfirm = true, bool sort = true)
		{
			if (servicebase == null && list == null )
				throw new Exception("Serviço ou lista deve ser informado");

			if (list == null)
				list = await servicebase.GetAllAsync();

			var page = new SingleSelectableListPage<T>(GetTitle(typeof(T)), list, popPageOnConfirm, sort);
			page.Confirmed -= afterSelected;
			page.Confirmed += afterSelected;
			await App.NavigatePushAsync(page);
		}

		/// <summary>
		/// Only exact type matches get a specific title; any other type, subclasses included, gets
		/// the generic list title.
		/// </summary>
		private static string GetTitle(Type type)
		{
			if (type == typeof(Atividade))
				return AppResources.TitleListaAtividade;
			if (type == typeof(Localizacao))
				return AppResources.TitleListaLocalizacao;
			if (type == typeof(LocalizacaoSub))
				return AppResources.TitleListaLocalizacaoSub;
			if (type == typeof(LocalizacaoEspecifica))
				return AppResources.TitleListaLocalizacaoEspecifica;
			if (type == typeof(Alvo))
				return AppResources.TitleListaAlvo;
			if (type == typeof(AlvoAvaliacao))
				return AppResources.TitleListaAlvoAvaliacao;
			if (type == typeof(LoteHistorico))
				return AppResources.TitleHistorico;

			return AppResources.TitleLista;
		}
		#endregion

		/// <summary>
		/// Copies items in order into a new ExtendedList.
		/// </summary>
		public static ExtendedList<T> ToExtendedList<T>(this IEnumerable<T> list)
		{
			var extended = new ExtendedList<T>();
			foreach (var item in list)
			{
				extended.Add(item);
			}
			return extended;
		}

		/// <summary>
		/// Sets the group name and order that the grouped list is shown with.
		/// </summary>
		public static ExtendedListGrouped<T> ToGroupedExtendedList<T>(this IEnumerable<T> list, string group, int ordem = 0)
		{
			var extended = new ExtendedListGrouped<T>();

			extended.AddRange(list);
			extended.GroupBy = group;
			extended.Ordem = ordem;
			return extended;
		}

		/// <summary>
		/// Builds the display text "Id - Atividade - short date", so planning 12 reads "12 -
		/// &lt;activity&gt; - &lt;date&gt;", and returns a list that is already built.
		/// </summary>
		public static IEnumerable<ListObject<int>> ConvertToListObject(this IEnumerable<PlanejamentoDTO> list)
			=> list.Select(l => new ListObject<int>
			{
				Id = l.Id,
				Descricao = $"{l.Id} - {l.Atividade} - {l.Data.ToShortDateString()}"
			}).ToList();

		public static async Task CallAtividadeByIdPlanejamentAsync(int idPlanejamento, IPlanejamentoService planejamentoService, IDeviceActionService deviceActionService, ISettings settings)
		{
			// A stored in-progress entry blocks opening another, and the user gets a toast.
			if (!string.IsNullOrEmpty(settings.GetValueOrDefault("LancamentoAtividadeCurrent", string.Empty)))
			{
				deviceActionService.Toast(AppResources.MensagemAtividadeEmAndamento, false);
				return;
			}

			await deviceActionService.ShowLoadingAsync(AppResources.LoadingAtividadeLancamento, cancelable: false);
			var planejamento = await planejamentoService.GetByIdAsync(idPlanejamento);
			var atividadeLancamento = await AtividadeLancamento.GetAtividadeLancamentoAsync(planejamento);
			await deviceActionService.HideLoadingAsync();
			// The list page is popped before the carousel opens as a new menu page.
			await App.NavigationPopAsync(animated: true);
			await App.MenuNavigateNewPage(new LancamentoAtividadeCarouselPage(atividadeLancamento));
		}

		public static async Task CallPlanejamentoListAsync(IPlanejamentoService planejamentoService, IDeviceActionService deviceActionService, ISettings settings, IEnumerable<PlanejamentoDTO> listaPlanejamentos = null, bool allowConfirm = true)
		{
			listaPlanejamentos = listaPlanejamentos ?? await planejamentoService.GetAllFullAsync();
			// Plannings are shown by date and then by Id. Confirmation is not raised when the page
			// disappears.
			var list = new MultipleSelectableListPage<PlanejamentoDTO>(AppResources.TitlePlanejamento, listaPlanejamentos.OrderBy(i => i.Data).ThenBy(i => i.Id).ToSelectableItemWrapper(), confirmOnDisappearing: false, allowConfirm: allowConfirm);
			list.Confirmed += async (sender, args) =>
			{
				if (!string.IsNullOrEmpty(settings.GetValueOrDefault("LancamentoAtividadeCurrent", string.Empty)))
				{
					deviceActionService.Toast(AppResources.MensagemAtividadeEmAndamento, false);

					return;
				}
				await deviceActionService.ShowLoadingAsync(AppResources.LoadingAtividadeLancamento, cancelable: false);
				// Only wrappers still marked selected supply ids.
				var ids = ((MultipleSelectableListPage<PlanejamentoDTO>)sender).SelectedItems.Where(i => i.IsSelected).Select(i => i.Item.Id);

				var planejamentos = new List<Planejamento>();
				// Plannings are fetched one by one in selection order and then combined into a
				// single activity entry.
				foreach (var item in ids)
				{
					planejamentos.Add(await planejamentoService.GetByIdAsync(item));
				}

				var atividadeLancamento = await AtividadeLancamento.GetAtividadeLancamentoAsync(planejamentos);
				await deviceActionService.HideLoadingAsync();
				await App.NavigationPopAsync(animated: true);
				await App.MenuNavigateNewPage(new LancamentoAtividadeCarouselPage(atividadeLancamento));
			};
			await App.NavigatePushAsync(list);
		}

		public static async Task CallAtividadesListAsync(IAtividadeLancamentoService atividadeLancamentoService, IDeviceActionService deviceActionService, ISettings settings, bool planejamentos = false, bool onlyIsSyncOnline = false)
		{
			// The title and loading text depend on whether finished entries from plannings are
			// listed.
			var page = new SingleSelectableLancamentoListPage(await atividadeLancamentoService.GetAllFinishedAsync(planejamentos, onlyIsSyncOnline), planejamentos ? AppResources.LancamentosPlanejamentosRealizados : AppResources.LancamentosRealizados);
			page.Confirm += async (sender, e) =>
			{
				if (!string.IsNullOrEmpty(settings.GetValueOrDefault("LancamentoAtividadeCurrent", string.Empty)))
				{
					deviceActionService.Toast(AppResources.MensagemAtividadeEmAndamento, false);
					return;
				}
				await deviceActionService.ShowLoadingAsync(planejamentos ? AppResources.LoadingAtividadeLancamentoPlanejamento : AppResources.LoadingAtividadeLancamento, cancelable: false);
				// The tapped item comes from ItemTappedEventArgs, so the page has to raise Confirm
				// with that argument type.
				var atv = (AtividadeLancamentoDTO)((ItemTappedEventArgs)e).Item;
				// An entry with a job id opens the sync page. Any other entry is mapped to a view
				// model and opened in edit mode.
				if (atv.IdJob != null)
				{
					await deviceActionService.HideLoadingAsync();
					await App.NavigationPopAsync(animated: true);
					await App.MenuNavigateNewPage(new SincronizacaoLancamentoPage(atv.Id));
				}
				else
				{
					var mappedatividade = await AtividadeLancamento.MapToViewModel(atv, true);
					await deviceActionService.HideLoadingAsync();
					await App.NavigationPopAsync(animated: true);
					await App.MenuNavigateNewPage(new LancamentoAtividadeCarouselPage(mappedatividade, edicao: true));
				}
			};
			await App.NavigatePushAsync(page);

		}
	}
}
