/*
 * Builds in code a searchable page that lists LoteDTO items and opens a history page for the
 * tapped item. The constructor copies the given items, creates a search bar and a recycling list
 * whose cells bind to each item, and makes the page its own binding context. OnAppearing attaches
 * the tap and search handlers. Each search is queued and then run on the main thread, where it
 * swaps in a filtered list. A tap loads that item's history records behind a loading overlay and
 * pushes HistoricoPage.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConfigListaExibicao = FENLEVIA.App.Utilities.Helpers.ConfigListaExibicao;

namespace FENLEVIA.App.Views.List
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleSelectableLoteListPage : ContentPage, ICrash
    {
        private readonly ILoteHistoricoService _loteHistoricoService;
        private readonly IDeviceActionService _deviceActionService;
        /// <summary>
        /// True while a tap is being handled, so that further taps are ignored until that handling
        /// finishes or fails.
        /// </summary>
        private bool _listView_ItemTapped;

        private ListView ListView { get; set; }
        private SearchBar SearchBar { get; set; }
        /// <summary>
        /// Holds the full list, copied once in the constructor; each search filters from it, so
        /// earlier filters never narrow later ones.
        /// </summary>
        public List<LoteDTO> Items { get; set; }

        public SingleSelectableLoteListPage(string title, IEnumerable<LoteDTO> list)
        {
            _loteHistoricoService = Resolver.Resolve<ILoteHistoricoService>();
            _deviceActionService = Resolver.Resolve<IDeviceActionService>();
            Title = title;

            Items = list.ToList();

            SearchBar = new SearchBar
            {
                Placeholder = AppResources.SearchText,
                VerticalOptions = LayoutOptions.Start
            };
           
            ListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(() =>
                {
                    #region Id

                    // Hidden label that keeps the item's Id in the cell's visual tree without
                    // showing it.
                    var label = new Label();
                    label.SetBinding(Label.TextProperty, "Id");
                    label.IsVisible = false;

                    #endregion Id

                    #region Descricao Label

                    var labelTexto = new Label
                    {
                        FontSize = 13,
                        TextColor = Color.FromHex(Constants.Color.Black)
                    };
                    labelTexto.SetBinding(Label.TextProperty, "Descricao");

                    #endregion Descricao Label

                    var grid = new Grid
                    {
                        RowDefinitions = new RowDefinitionCollection
                        {
                            new RowDefinition
                            {
                                Height = new GridLength(1, GridUnitType.Star)
                            }
                        },
                        ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition
                            {
                                Width = new GridLength(1, GridUnitType.Auto)
                            }
                        },
                        Margin = new Thickness(10, 5, 0, 5), //Left, Top, Right, Bottom
                        Padding = new Thickness(0, 5)
                    };

                    var stackLayout = new StackLayout
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Children =
                        {
                            label,
                            labelTexto
                        }
                    };

                    grid.Children.Add(stackLayout, 0, 0);

                    var viewCell = new ExtendedViewCell
                    {
                        View = grid
                    };

                    // When Settings.AplicarCoresListaLotes is on, the row background follows the
                    // item's SituacaoColor; the setting is read each time a cell is created.
                    viewCell.SetBinding(ExtendedViewCell.BackgroundColorProperty,
                        Settings.AplicarCoresListaLotes ? "SituacaoColor" : Constants.Color.BackGroundPageColor);

                    // Recomputes the item's Descricao from the current display settings whenever
                    // the cell appears. Because cells are recycled, this runs again for each item
                    // that a cell is bound to.
                    viewCell.Appearing += (sender, args) =>
                    {
                        var item = (LoteDTO)((ExtendedViewCell)sender).BindingContext;
                        item.Descricao = ConfigListaExibicao.GetLoteDescricaoBasedOnSettings(item);
                    };

                    return viewCell;
                })
            };

            // Binds to Items through the page itself, because BindingContext is set to this below;
            // Search later assigns ItemsSource directly instead.
            ListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Items");

            BindingContext = this;
            Content = new StackLayout
            {
                Children =
                {
                    SearchBar,
                    ListView
                },

                BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor)
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Removing before adding keeps a single subscription when the page appears again, so
            // one tap or keystroke never runs the handler twice.
            ListView.ItemTapped -= ListView_ItemTapped;
            ListView.ItemTapped += ListView_ItemTapped;

            SearchBar.TextChanged -= SearchBar_TextChanged;
            SearchBar.TextChanged += SearchBar_TextChanged;
        }

        #region Events

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each text change is queued as a ListaLote event instead of filtering at once; when
            // that event runs, Search is sent to the main thread because it replaces the
            // ListView's source.
            EventQueue.Enqueue(new ExtendedEvent(() =>
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(Search);
            }, TipoExtendedEvent.ListaLote));
        }

        private void Search()
        {
            try
            {
                var stringSearched = SearchBar.Text.RemoveDiacritics().ToLower();

                // The normalized text goes to FilterLoteBasedOnConfig over the full Items list,
                // and the result replaces what the list shows.
                ListView.ItemsSource = Items.FilterLoteBasedOnConfig(stringSearched);
            }
            catch (Exception e)
            {
                LogCrash(e, MethodBase.GetCurrentMethod().Name);
                // Rethrows after logging, so the failure still reaches the main thread after it is
                // recorded.
                throw;
            }
        }      

        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Drops a second tap that arrives while the first is still awaiting the service or
                // navigation.
                if (_listView_ItemTapped)
                    return;

                _listView_ItemTapped = true;

                if (sender != null)
                {
                    await _deviceActionService.ShowLoadingAsync(AppResources.LoadingLotesHistoricos, false, false);

                    var lote = (LoteDTO)e.Item;
                    var receitasByIdLote = await _loteHistoricoService.GetByIdLoteAsync(lote.Id);

                    var receitasList = receitasByIdLote.ToList();
                    // Appends one more LoteHistorico that has only IdLote set, so the list passed
                    // on always holds at least one entry for this lot.
                    receitasList.Add(new LoteHistorico
                    {
                        IdLote = lote.Id
                    });

                    // The overlay is hidden before navigation so that it does not stay over the
                    // pushed page.
                    await _deviceActionService.HideLoadingAsync();

                    await App.NavigatePushAsync(new HistoricoPage(lote.Id, receitasList));
                }

                _listView_ItemTapped = false;
            }
            catch (Exception ex)
            {
                // Clears the flag on failure too, otherwise the list would ignore every later tap.
                // The exception is logged and not rethrown, since this handler is async void.
                _listView_ItemTapped = false;

                LogCrash(ex, MethodBase.GetCurrentMethod().Name);
            }
        }

        #endregion Events

        /// <summary>
        /// Records a crash under the page's runtime type name, with the failing method's name as
        /// the sub-category.
        /// </summary>
        public void LogCrash(Exception e, string subCategory)
        {
            Crash.Log(e, this.GetType().Name, subCategory);
        }
    }
}
