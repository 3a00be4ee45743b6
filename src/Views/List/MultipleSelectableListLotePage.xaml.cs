/*
 * Shows a list of lots the user can select with a switch per row, and can also let the user enter
 * a movement quantity in units and in containers for each lot. Typing in either quantity entry
 * selects the lot, may cap the value at the lot's totals, and fills the other entry with a
 * converted value. The container product is loaded on demand through the product service. Search
 * text is queued, then filtered on the main thread, and the "select all" switch acts only on the
 * rows the current filter shows. Listeners hear of the result through the Confirmed event, which
 * is raised when the confirm button is pressed or when the page disappears without it.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SearchBar = Xamarin.Forms.SearchBar;
using ConfigListaExibicao = FENLEVIA.App.Utilities.Helpers.ConfigListaExibicao;
using AtividadeLancamento = FENLEVIA.App.Utilities.Helpers.AtividadeLancamento;

namespace FENLEVIA.App.Views.List
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultipleSelectableListLotePage : ContentPage, ICrash
    {
        /// <summary>
        /// Resolved in the constructor and used only to fetch a lot's container product.
        /// </summary>
        private readonly IProdutoService _produtoService;
        private bool _calculateMovimento = false;
        /// <summary>
        /// When false, both quantity handlers cap the typed value and the computed value at the
        /// lot's unit quantity or container quantity.
        /// </summary>
        private bool _allowQuantidadeMaior = false;

        private bool _onfocus = false;
        private bool _editandoMovimentoRecipiente = false;
        private bool _editandoMovimento = false;
        Entry LastFocused;

        /// <summary>
        /// Raised by OnConfirmed after trailing dots are cleaned from the quantity texts.
        /// Subscribers read the selections and quantities from Items.
        /// </summary>
        public event EventHandler Confirmed;

        /// <summary>
        /// Reentry guard for OnConfirmed. It is true only while the event is being raised.
        /// </summary>
        private bool _onConfirmed = false;
        /// <summary>
        /// Set by the confirm button so that the OnDisappearing caused by the following pop does
        /// not raise Confirmed a second time.
        /// </summary>
        private bool _buttonConfirmed = false;

        /// <summary>
        /// Blocks a second confirm tap while the navigation pop is still being awaited.
        /// </summary>
        bool _buttonNext_Clicked;

        #region UI

        private Button ButtonConfirm { get; set; }
        private ListView ListView { get; set; }
        private SearchBar SearchBar { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// The full list given to the constructor. It is the list the ListView binds to and the one
        /// OnConfirmed cleans.
        /// </summary>
        public List<AtividadeLancamentoLoteViewModel> Items { get; set; }

        /// <summary>
        /// The rows the current search shows. The select-all callback writes only to these, so
        /// hidden rows keep their selection.
        /// </summary>
        public List<AtividadeLancamentoLoteViewModel> FilteredItems { get; set; }

        /// <summary>
        /// The source that Search filters. It is the same list instance as Items.
        /// </summary>
        public List<AtividadeLancamentoLoteViewModel> ItemsToSearch { get; set; }

        #endregion



        /// <summary>
        /// Builds the whole UI in code. showMovimento adds the two quantity entries to each row,
        /// and enableMovimento sets whether those entries can be edited.
        /// </summary>
        public MultipleSelectableListLotePage(string title, IEnumerable<AtividadeLancamentoLoteViewModel> list, bool showMovimento = false, bool enableMovimento = true, bool allowQuantidadeMaior = false)
        {
            _produtoService = Resolver.Resolve<IProdutoService>();
            Title = title;
            AtividadeLancamento.AuxLoteCalculateMovimento = false;

            // All three lists start as the same instance until the first search replaces
            // FilteredItems.
            ItemsToSearch = Items = list.ToList();
            FilteredItems = Items;
            _allowQuantidadeMaior = allowQuantidadeMaior;

            SearchBar = new SearchBar
            {
                Placeholder = AppResources.SearchText,
                VerticalOptions = LayoutOptions.Start
            };

            ListView = new ListView
            {
                HasUnevenRows = true,
                

                ItemTemplate = new DataTemplate(() =>
                {
                    Label label = new Label();
                    // The hidden label keeps the lot id in the cell without showing it.
                    label.SetBinding(Label.TextProperty, "Lote.Id");
                    label.IsVisible = false;

                    Label subject = new Label
                    {
                        FontSize = 13,
                        TextColor = Color.FromHex(Constants.Color.Black)
                    };
                    subject.SetBinding(Label.TextProperty, "Lote.Descricao");

                    Xamarin.Forms.Switch selected = new Xamarin.Forms.Switch();
                    // TwoWay binding lets the switch, the row tap and the quantity handlers all
                    // change the same IsSelected value.
                    selected.SetBinding(Xamarin.Forms.Switch.IsToggledProperty, "IsSelected", BindingMode.TwoWay);

                    var lotesLayout = new Grid
                    {
                        RowDefinitions =
                            {
                                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto), },
                            },
                        ColumnDefinitions =
                            {
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                            },
                        Margin = new Thickness(10, 5, 0, 5),
                        Padding = new Thickness(0, 5),
                    };
                    lotesLayout.Children.Add(new StackLayout
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Children = { label, subject }
                    }, 0, 0);
                    lotesLayout.Children.Add(selected, 1, 0);
                    var movimentosLayout = new Grid
                    {
                        RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto), },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto), }
                    },
                        ColumnDefinitions =
                        {
                             new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },

                        },
                        BackgroundColor = Color.Transparent
                    };

                    // The quantity editors are built only when showMovimento is set. Otherwise
                    // each row holds just the description and the switch.
                    if (showMovimento)
                    {
                        var labelMovimento = new Label { Text = AppResources.LoteQuantidadeMovimento, TextColor = Color.FromHex(Constants.Color.Black), FontSize = 16, Margin = new Thickness(10, 5, 0, 5) };
                        var entryMovimento = new ExtendedEntry { FontSize = 19, Keyboard = Keyboard.Numeric, Placeholder = AppResources.LoteQuantidadeMovimento, TextColor = Color.FromHex(Constants.Color.Black), Margin = new Thickness(10, 5, 0, 5) };
                        var labelMovimentoRecipiente = new Label { Text = AppResources.LoteQuantidadeMovimentoRecipiente, TextColor = Color.FromHex(Constants.Color.Black), FontSize = 16, Margin = new Thickness(10, 5, 0, 5) };
                        var entryMovimentoRecipiente = new ExtendedEntry { FontSize = 19, Keyboard = Keyboard.Numeric, Placeholder = AppResources.LoteQuantidadeMovimentoRecipiente, TextColor = Color.FromHex(Constants.Color.Black), Margin = new Thickness(10, 5, 0, 5) };

                        entryMovimento.SetBinding(Entry.TextProperty, "QuantidadeMovimentoView", BindingMode.TwoWay);
                        entryMovimento.IsEnabled = enableMovimento;
                        entryMovimento.Focused -= Movimento_Focused;
                        // Each handler is removed before it is added, so the template never
                        // attaches the same page method twice to one entry.
                        entryMovimento.Focused += Movimento_Focused;
                        entryMovimento.Unfocused -= EntryMovimento_Unfocused;
                        entryMovimento.Unfocused += EntryMovimento_Unfocused;
                        entryMovimento.TextChanged -= Movimento_TextChanged;
                        entryMovimento.TextChanged += Movimento_TextChanged;

                        // The container label and entry appear only for lots whose product is
                        // marked ProdutoProgramavel.
                        labelMovimentoRecipiente.SetBinding(IsEnabledProperty, "Lote.ProdutoProgramavel");
                        labelMovimentoRecipiente.SetBinding(IsVisibleProperty, "Lote.ProdutoProgramavel");
                        entryMovimentoRecipiente.SetBinding(Entry.TextProperty, "QuantidadeMovimentoRecipienteView", BindingMode.TwoWay);
                        entryMovimentoRecipiente.SetBinding(IsEnabledProperty, "Lote.ProdutoProgramavel");
                        entryMovimentoRecipiente.SetBinding(IsVisibleProperty, "Lote.ProdutoProgramavel");
                        // The container entry's text color comes from the item's
                        // QuantidadeMovimentoLabelColor.
                        entryMovimentoRecipiente.SetBinding(Entry.TextColorProperty, "QuantidadeMovimentoLabelColor");
                        entryMovimentoRecipiente.IsEnabled = enableMovimento;
                        entryMovimentoRecipiente.Focused -= MovimentoRecipiente_Focused;
                        entryMovimentoRecipiente.Focused += MovimentoRecipiente_Focused;
                        entryMovimentoRecipiente.Unfocused -= EntryMovimentoRecipiente_Unfocused;
                        entryMovimentoRecipiente.Unfocused += EntryMovimentoRecipiente_Unfocused;
                        entryMovimentoRecipiente.TextChanged -= EntryMovimentoRecipiente_TextChanged;
                        entryMovimentoRecipiente.TextChanged += EntryMovimentoRecipiente_TextChanged;

                        var layoutmovimento = new StackLayout();
                        var layoutmovimentorecipiente = new StackLayout();
                        layoutmovimento.Children.Add(entryMovimento);
                        layoutmovimentorecipiente.Children.Add(entryMovimentoRecipiente);

                        movimentosLayout.Children.Add(entryMovimento, 1, 1);
                        movimentosLayout.Children.Add(entryMovimentoRecipiente, 1, 2);
                        movimentosLayout.Children.Add(labelMovimento, 0, 1);
                        movimentosLayout.Children.Add(labelMovimentoRecipiente, 0, 2);
                        movimentosLayout.BackgroundColor = Color.FromHex(Constants.Color.Primary);

                    }

                    var layout = new StackLayout();

                    layout.Children.Add(lotesLayout);
                    if (showMovimento)
                    {
                        layout.Children.Add(movimentosLayout);
                    }

                    var viewCell = new ExtendedViewCell
                    {
                        View = layout,
                    };

                    viewCell.Tapped -= Viewcell_Tapped;
                    viewCell.Tapped += Viewcell_Tapped;

                    viewCell.SetBinding(ExtendedViewCell.BackgroundColorProperty, Utilities.Helpers.Settings.AplicarCoresListaLotes ? "Lote.SituacaoColor" : Constants.Color.BackGroundPageColor);
                    // Each time a cell appears, the lot description is rebuilt from the display
                    // settings, so a change in settings shows on rows as they scroll into view.
                    viewCell.Appearing += (object sender, EventArgs args) =>
                    {
                        var item = (AtividadeLancamentoLoteViewModel)((ExtendedViewCell)sender).BindingContext;
                        if (item?.Lote != null)
                        {
                            item.Lote.Descricao = ConfigListaExibicao.GetLoteDescricaoBasedOnSettings(item.Lote);
                        }
                    };
                    // Tapping anywhere on the row flips the selection, the same as using the
                    // switch.
                    viewCell.Tapped += (sender, args) =>
                    {
                        var item = (AtividadeLancamentoLoteViewModel)((ExtendedViewCell)sender).BindingContext;
                        item.IsSelected = !item.IsSelected;
                    };

                    return viewCell;
                })
            };


            ListView.ItemTapped -= ListView_ItemTapped;
            ListView.ItemTapped += ListView_ItemTapped;

            // Binds to this page's Items because BindingContext is set to the page just below.
            ListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Items");
            ListView.ItemSelected -= ListView_ItemSelected;
            ListView.ItemSelected += ListView_ItemSelected;
            BindingContext = this;

            ButtonConfirm = new ExtendedButton
            {
                Text = FontAwesome.Check,
                FontFamily = "FontAwesome",
                FontSize = 30
            };

            // The initial state of the select-all switch is on only if every item starts selected.
            // Its callback sets every filtered item to the switch's new value.
            var gridTodos = new SearchGrid(SearchBar, true, Items.All(i => i.IsSelected), (s, e) =>
            {

                foreach (var item in FilteredItems)
                {
                    item.IsSelected = e.Value;
                }
            });

            Content = new StackLayout
            {
                Children = {
                    gridTodos,
                    ListView,
                    new BottomNavigation(ButtonConfirm)
                },
                BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor)

            };
        }

        private void MovimentoRecipiente_Focused(object sender, FocusEventArgs e)
        {
            _editandoMovimentoRecipiente = true;
        }

        private void Movimento_Focused(object sender, FocusEventArgs e)
        {
            _editandoMovimento = true;
        }

        private void EntryMovimentoRecipiente_Unfocused(object sender, FocusEventArgs e)
        {
            _editandoMovimento = false;
        }

        private void EntryMovimento_Unfocused(object sender, FocusEventArgs e)
        {
            _editandoMovimentoRecipiente = false;
        }

        /// <summary>
        /// Converts a unit quantity into a container count. It acts only while the entry has focus,
        /// so text written into it from the other entry's handler does not start a conversion back.
        /// Text that does not parse, and any value of zero or less, leaves everything unchanged.
        /// </summary>
        private async void Movimento_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (entry?.BindingContext != null && entry.IsFocused)
            {
                decimal.TryParse(entry.Text, out decimal quantidade);
                if (quantidade > 0)
                {
                    var lote = (AtividadeLancamentoLoteViewModel)entry.BindingContext;
                    lote.IsSelected = true;
                    
                    
                    // Example: with lote.Quantidade 100, typing 120 puts "100" back into the
                    // entry, and 100 is then used for the conversion.
                    if (!_allowQuantidadeMaior && quantidade > lote.Quantidade)
                    {
                        entry.SetValue(Entry.TextProperty, lote.Quantidade.FormatNumber());
                        quantidade = lote.Quantidade;
                    }

                    // The container product is fetched only when the item has none yet and the lot
                    // names a non-zero container id. The rest of the handler runs after that
                    // await.
                    if (lote.Recipiente == null || lote.Recipiente.Id == 0)
                    {
                        if (lote.Lote?.IdRecipiente != null && lote.Lote?.IdRecipiente != 0)
                        {
                            var recipiente = await LoadRecipiente(lote);
                            lote.Recipiente = recipiente;
                        }
                    }
                    ((AtividadeLancamentoLoteViewModel)entry.BindingContext).IsSelected = true;
                    _calculateMovimento = false;
                    var value = string.Empty;
                    if (lote.Lote?.IdRecipiente != null && lote.Lote?.IdRecipiente != 0 && lote.Lote.ProdutoProgramavel)
                    {
                        // Units per container is lote.Quantidade divided by
                        // lote.QuantidadeRecipiente, rounded by Convert.ToInt32 to the nearest
                        // integer, with ties going to the even one. Example: 100 and 4 give 25,
                        // and typing 30 gives Ceiling(30/25) = 2 containers. If 10 and 4 give 2.5,
                        // that rounds to 2.
                        int unidadesPorRecipiente = lote.QuantidadeRecipiente != 0 ? Convert.ToInt32(lote.Quantidade / lote.QuantidadeRecipiente) : 0;
                        decimal quantidadeCalculada = unidadesPorRecipiente != 0 ? Math.Ceiling(quantidade / unidadesPorRecipiente) : 0;
                        value = quantidadeCalculada.FormatNumber();
                        if (!_allowQuantidadeMaior)
                        {
                            // The container count is capped at the lot's container quantity unless
                            // a larger value is allowed.
                            if (quantidadeCalculada > lote.QuantidadeRecipiente)
                            {
                                value = lote.QuantidadeRecipiente.FormatNumber();
                            }
                        }
                    }
                    else
                    {
                        // For lots without a container, or lots that are not programmable, the
                        // unit value is copied when the lot reports a positive container quantity.
                        // Otherwise the value is "0".
                        if ((lote.Lote?.QuantidadeRecipiente ?? 0) > 0)
                        {
                            value = quantidade.FormatNumber();
                        }
                        else
                        {
                            value = "0";
                        }
                    }

                    ((AtividadeLancamentoLoteViewModel)entry.BindingContext).QuantidadeMovimentoRecipienteView = value;
                    _calculateMovimento = true;
                }
            }
        }

        /// <summary>
        /// Converts a container count back into units by multiplying it by the same rounded
        /// units-per-container value that Movimento_TextChanged uses. It follows the same rules for
        /// focus, positive input and container loading.
        /// </summary>
        private async void EntryMovimentoRecipiente_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (entry?.BindingContext != null && entry.IsFocused)
            {
                decimal.TryParse(entry.Text, out decimal quantidade);
                if (quantidade > 0)
                {
                    var lote = (AtividadeLancamentoLoteViewModel)entry.BindingContext;
                    lote.IsSelected = true;
                    
                    
                    // Example: with lote.QuantidadeRecipiente 4, typing 5 is reset to "4".
                    if (!_allowQuantidadeMaior && quantidade > lote.QuantidadeRecipiente)
                    {
                        entry.SetValue(Entry.TextProperty, lote.QuantidadeRecipiente.FormatNumber());
                        quantidade = lote.QuantidadeRecipiente;
                    }
                    if (lote.Recipiente == null || lote.Recipiente.Id == 0)
                    {
                        if (lote.Lote?.IdRecipiente != null && lote.Lote?.IdRecipiente != 0)
                        {
                            var recipiente = await LoadRecipiente(lote);
                            lote.Recipiente = recipiente;
                        }

                    }
                    ((AtividadeLancamentoLoteViewModel)entry.BindingContext).IsSelected = true;
                    _calculateMovimento = false;
                    // Example: Quantidade 100 and QuantidadeRecipiente 4 give 25 units per
                    // container, so 3 containers give 75. When QuantidadeRecipiente is zero the
                    // result is 0.
                    decimal value = lote.QuantidadeRecipiente != 0 ? quantidade * Convert.ToInt32(lote.Quantidade / lote.QuantidadeRecipiente) : 0;
                    string text = value.FormatNumber();

                    if (!_allowQuantidadeMaior)
                    {
                        // The unit result is capped at the lot's total quantity unless a larger
                        // value is allowed.
                        if (value > lote.Quantidade)
                        {
                            text = lote.Quantidade.FormatNumber();
                        }
                    }
                    ((AtividadeLancamentoLoteViewModel)entry.BindingContext).QuantidadeMovimentoView = text;
                    _calculateMovimento = true;
                }
            }
        }

        /// <summary>
        /// Clears the native selection right after a tap so no row stays highlighted. Selection is
        /// kept only through each item's IsSelected.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }

            ((ListView)sender).SelectedItem = null;
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        { }

        private void Viewcell_Tapped(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns the lot's container product from the product service. If the lot has no
        /// container id, it returns an empty Produto instead of calling the service.
        /// </summary>
        private async Task<Produto> LoadRecipiente(AtividadeLancamentoLoteViewModel lote)
        {
            if (lote.Lote?.IdRecipiente != null)
            {
                return await _produtoService.GetByIdAsync((int)lote.Lote.IdRecipiente);
            }
            return new Produto();
        }

        /// <summary>
        /// Handlers are detached before they are attached, so a page that appears many times still
        /// runs each search or confirm only once per event.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            SearchBar.TextChanged -= SearchBar_TextChanged;
            SearchBar.TextChanged += SearchBar_TextChanged;

            ButtonConfirm.Clicked -= ButtonConfirm_Clicked;
            ButtonConfirm.Clicked += ButtonConfirm_Clicked;
        }

        /// <summary>
        /// Queues the search as a ListaLote event instead of filtering at once. When the event
        /// runs, Search is posted to the main thread because it updates the ListView.
        /// </summary>
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e) => EventQueue.Enqueue(new ExtendedEvent(() => Device.BeginInvokeOnMainThread(Search), TipoExtendedEvent.ListaLote));

        private void Search()
        {
            try
            {
                // The query has its diacritics removed and is lowercased before it goes to the
                // configured lot filter.
                string pesquisa = SearchBar.Text.RemoveDiacritics().ToLower();
                var items = ConfigListaExibicao.FilterLoteBasedOnConfig(ItemsToSearch, pesquisa);
                // FilteredItems is replaced so that the select-all switch then affects only the
                // rows now shown.
                FilteredItems = items.ToList();
                ListView.ItemsSource = items;
            }
            catch (Exception e)
            {
                // The failure is logged under this page's name and the method name, then thrown
                // again.
                LogCrash(e, MethodInfo.GetCurrentMethod().Name);
                throw;
            }
        }

        /// <summary>
        /// Gives the entered quantities to listeners. It cannot re-enter itself while Confirmed is
        /// being raised.
        /// </summary>
        private void OnConfirmed()
        {
            if(_onConfirmed)
            {
                return;
            }

            _onConfirmed = true;

            //Verifica se existe algum ponto no campo para limpar
            foreach (var item in Items.Where(j => (!string.IsNullOrEmpty(j.QuantidadeMovimentoView) && j.QuantidadeMovimentoView.CheckLastCharIsDot()) || (!string.IsNullOrEmpty(j.QuantidadeMovimentoRecipienteView) && j.QuantidadeMovimentoRecipienteView.CheckLastCharIsDot())))
            {
                if (!string.IsNullOrEmpty(item.QuantidadeMovimentoView) && item.QuantidadeMovimentoView.CheckLastCharIsDot())
                {
                    // A value such as "12." has its trailing dot removed here, on both the unit
                    // text and the container text.
                    item.QuantidadeMovimentoView = item.QuantidadeMovimentoView.RemoveLastChar();
                }

                if (!string.IsNullOrEmpty(item.QuantidadeMovimentoRecipienteView) && item.QuantidadeMovimentoRecipienteView.CheckLastCharIsDot())
                {
                    item.QuantidadeMovimentoRecipienteView = item.QuantidadeMovimentoRecipienteView.RemoveLastChar();
                }

            }

            this.Confirmed?.Invoke(this, EventArgs.Empty);

            _onConfirmed = false;
        }

        /// <summary>
        /// Leaving the page by any way other than the confirm button, such as going back, still
        /// raises Confirmed, so entered quantities reach the listeners.
        /// </summary>
        protected override void OnDisappearing()
        {
            if (!_buttonConfirmed)
            {
                OnConfirmed();
            }
            base.OnDisappearing();
        }

        /// <summary>
        /// Marks the page as confirmed, raises Confirmed, and then pops the page. Because
        /// _buttonConfirmed is set, the disappearance during the pop does not confirm again.
        /// </summary>
        private async void ButtonConfirm_Clicked(object sender, EventArgs e)
        {
            if (_buttonNext_Clicked)
            {
                return;
            }

            _buttonNext_Clicked = true;

            _buttonConfirmed = true;
            OnConfirmed();

            await App.NavigationPopAsync(true);
            // The guard is cleared only after the pop finishes, so taps made during the animation
            // are ignored.
            _buttonNext_Clicked = false;
        }

        /// <summary>
        /// Implements ICrash by sending the exception to Crash.Log together with this page's type
        /// name and the given subcategory.
        /// </summary>
        public void LogCrash(Exception e, string subCategory)
        {
            Crash.Log(e, GetType().Name, subCategory);
        }

    }
}
