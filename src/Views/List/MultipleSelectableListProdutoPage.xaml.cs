/*
 * Shows a list of product view models in a page built in code, where each row has a quantity entry
 * and a selection switch, and then confirms the choices. The constructor sorts the incoming list
 * into Items, builds the row template and binds the ListView to Items by setting the page as its
 * own BindingContext. OnAppearing attaches the search and confirm handlers. Editing a quantity or
 * toggling a switch spreads to the items that share its IdProdutoPrincipal and have
 * IdProdutoCompoe set. Confirmation trims quantities and raises Confirmed, either from the button
 * before the page is popped or whenever the page disappears.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEVIA.App.Views.List
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultipleSelectableListProdutoPage : ContentPage, ICrash
    {
        /// <summary>
        /// Guard for OnConfirmed: it is set while quantities are trimmed and Confirmed runs, so a
        /// nested call returns at once, and it is cleared afterwards.
        /// </summary>
        private bool _onConfirmed;

        #region Events

        /// <summary>
        /// Raised by OnConfirmed after quantities are trimmed, so subscribers read the final values
        /// from Items.
        /// </summary>
        public event EventHandler Confirmed;

        #endregion Events

        #region Properties

        private Button ButtonConfirm { get; set; }
        private ListView ListView { get; set; }
        private SearchBar SearchBar { get; set; }
        private TableView TableView { get; set; }

        /// <summary>
        /// Sorted copy of the constructor's list, bound by the name "Items". Search replaces
        /// ItemsSource but leaves Items whole, so the cascades still reach rows hidden by a filter.
        /// </summary>
        public ExtendedList<AtividadeLancamentoProdutoViewModel> Items { get; set; }

        #endregion Properties

        #region Constructors

        public MultipleSelectableListProdutoPage(
            string title,
            ExtendedList<AtividadeLancamentoProdutoViewModel> list
        )
        {
            Title = title;

            // Sort keys: rows with a quantity come first (false sorts before true), then higher
            // Fator, then selected rows, then the main product's description if present, else the
            // row's own description. Example: quantity "2" with Fator 1 comes before an empty
            // quantity with Fator 3.
            Items = list.OrderBy(i => string.IsNullOrEmpty(i.QuantidadeView))
                .ThenByDescending(i => i.Fator)
                .ThenBy(i => !i.IsSelected)
                .ThenBy(i => (!string.IsNullOrEmpty(i.ProdutoPrincipal?.Descricao)) ? i.ProdutoPrincipal?.Descricao : i.DescricaoProduto).ToExtendedList();

            SearchBar = new SearchBar
            {
                Placeholder = AppResources.SearchText,
                VerticalOptions = LayoutOptions.Start
            };

            // RecycleElement reuses cells for other items, so the handlers read the sender's
            // current BindingContext and capture no item.
            ListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                Margin = new Thickness(10),
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(() =>
                {
                    Label lblId = new Label();
                    lblId.SetBinding(Label.TextProperty, "IdProduto");
                    lblId.IsVisible = false;

                    Label lblProduto = new Label
                    {
                        FontSize = 13,
                        TextColor = Color.FromHex(Constants.Color.Primary),
                    };
                    lblProduto.SetBinding(Label.TextProperty, "DescricaoProduto");

                    StackLayout qtdAreaLayout = new StackLayout();

                    ExtendedEntry quantidadeEntry = new ExtendedEntry
                    {
                        FontSize = 13,
                        Keyboard = Keyboard.Numeric,
                        Placeholder = AppResources.Quantidade,
                        TextColor = Color.FromHex(Constants.Color.DarkPrimary)
                    };
                    quantidadeEntry.SetBinding(Entry.TextProperty, "QuantidadeView", BindingMode.TwoWay);
                    // Removing the handler before adding it leaves each created entry with a
                    // single subscription.
                    quantidadeEntry.Unfocused -= QuantidadeEntry_Unfocused;
                    quantidadeEntry.Unfocused += QuantidadeEntry_Unfocused;

                    Switch sswitch = new Switch();
                    // Two-way binding: setting IsSelected in code moves the switch and fires
                    // Sswitch_Toggled, and that is how the cascades reach the other rows.
                    sswitch.SetBinding(Switch.IsToggledProperty, "IsSelected", BindingMode.TwoWay);
                    sswitch.Toggled -= Sswitch_Toggled;
                    sswitch.Toggled += Sswitch_Toggled;

                    Grid grid = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
                        },
                        Margin = new Thickness(0, 5, 0, 5),
                        Padding = new Thickness(0, 5),
                    };

                    grid.Children.Add(new StackLayout
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Children =
                        {
                            lblId,
                            lblProduto
                        }
                    }, 0, 0);
                    grid.Children.Add(sswitch, 1, 0);

                    qtdAreaLayout.Children.Add(quantidadeEntry);

                    grid.Children.Add(qtdAreaLayout, 0, 1);

                    ExtendedViewCell viewCell = new ExtendedViewCell
                    {
                        View = grid
                    };
                    // A tap flips IsSelected, which the binding turns into a Toggled event. The
                    // focus call only searches the grid's direct children, and the
                    // null-conditional means nothing happens when no match is found.
                    viewCell.Tapped += (sender, args) =>
                    {
                        AtividadeLancamentoProdutoViewModel vm = (AtividadeLancamentoProdutoViewModel)((ExtendedViewCell)sender).BindingContext;
                        vm.IsSelected = !vm.IsSelected;

                        ((Grid)((ExtendedViewCell)sender).View).Children.FirstOrDefault(i => i.GetType() == typeof(ExtendedEntry))?.Focus();
                    };

                    return viewCell;
                })
            };

            ListView.ItemTapped -= ListView_ItemTapped;
            ListView.ItemTapped += ListView_ItemTapped;
            // Resolves against the page itself because BindingContext is set to this just below.
            ListView.SetBinding(ListView.ItemsSourceProperty, "Items");

            BindingContext = this;

            ButtonConfirm = new ExtendedButton
            {
                Text = FontAwesome.Check,
                FontFamily = nameof(FontAwesome),
                FontSize = 30
            };

            SearchGrid searchGrid = new SearchGrid(SearchBar);

            StackLayout stackLayout = new StackLayout();

            stackLayout.Children.Add(searchGrid);
            stackLayout.Children.Add(ListView);
            stackLayout.Children.Add(new BottomNavigation(ButtonConfirm));

            stackLayout.BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor);

            Content = stackLayout;
        }

        /// <summary>
        /// If the text parses as a decimal above zero, every item with the same IdProdutoPrincipal
        /// and a non-null IdProdutoCompoe is selected and gets valor × QuantidadeOriginal × Fator.
        /// Example: 2 × 0.5 × 3 gives 3, formatted by FormatNumber. Zero, negative or non-numeric
        /// text changes nothing.
        /// </summary>
        private void QuantidadeEntry_Unfocused(object sender, FocusEventArgs e)
        {
            Entry entry = (Entry)sender;

            // A recycled or detached cell can have no BindingContext, and then there is no item to
            // update.
            if (((BindableObject)entry)?.BindingContext == null)
                return;

            if (decimal.TryParse(entry.Text, out decimal valor) && valor > 0)
            {
                AtividadeLancamentoProdutoViewModel currentItem = (AtividadeLancamentoProdutoViewModel)((BindableObject)entry).BindingContext;
                foreach (AtividadeLancamentoProdutoViewModel produto in Items.Where(i => i.IdProdutoPrincipal == currentItem.IdProdutoPrincipal && i.IdProdutoCompoe != null))
                {
                    produto.IsSelected = true;
                    produto.QuantidadeView = (valor * produto.QuantidadeOriginal * produto.Fator).FormatNumber();
                }
            }
        }

        private void Sswitch_Toggled(object sender, ToggledEventArgs e)
        {
            Switch sswitch = (Switch)sender;

            if (((BindableObject)sswitch)?.BindingContext == null)
                return;

            AtividadeLancamentoProdutoViewModel produto = (AtividadeLancamentoProdutoViewModel)((BindableObject)sswitch).BindingContext;

            // Turning the switch off zeroes this item and deselects and zeroes its components.
            if (!sswitch.IsToggled)
            {
                produto.QuantidadeView = "0";

                foreach (AtividadeLancamentoProdutoViewModel produtoFilho in Items.Where(i => i.IdProdutoPrincipal == produto.IdProdutoPrincipal && i.IdProdutoCompoe != null))
                {
                    produtoFilho.IsSelected = false;
                    produtoFilho.QuantidadeView = "0";
                }
            }
            else if (produto.TipoNovo == Enums.TipoProduto.CaldaAgrotoxico ||
                      produto.TipoNovo == Enums.TipoProduto.FormulacaoFertilizante ||
                      produto.TipoNovo == Enums.TipoProduto.SubstratoComposto)
            {
                // Applies only when the newly selected item has Fator 1 and another selected item
                // of these types also has Fator 1.
                if (produto.Fator == 1 && Items.Any(i => i.IsSelected && i.IdProduto != produto.IdProduto &&
                        (i.TipoNovo == Enums.TipoProduto.CaldaAgrotoxico ||
                        i.TipoNovo == Enums.TipoProduto.FormulacaoFertilizante ||
                        i.TipoNovo == Enums.TipoProduto.SubstratoComposto) && i.Fator == 1
                        ))
                {
                    // Unlike the check above, this search also requires no IdProdutoCompoe. If the
                    // only match is a component, produtoOld is null and nothing is cleared.
                    AtividadeLancamentoProdutoViewModel produtoOld = Items.FirstOrDefault(i =>
                    i.IsSelected &&
                    i.IdProduto != produto.IdProduto &&
                    !i.IdProdutoCompoe.HasValue && (i.TipoNovo == Enums.TipoProduto.CaldaAgrotoxico ||
                            i.TipoNovo == Enums.TipoProduto.FormulacaoFertilizante ||
                            i.TipoNovo == Enums.TipoProduto.SubstratoComposto) && i.Fator == 1);

                    if (produtoOld != null)
                    {
                        // Deselects the previous item and its components. Through the bindings
                        // this can fire Sswitch_Toggled again for those rows.
                        produtoOld.IsSelected = false;
                        produtoOld.QuantidadeView = "0";

                        foreach (AtividadeLancamentoProdutoViewModel produtoFilho in Items.Where(i => i.IdProdutoPrincipal == produtoOld.IdProdutoPrincipal && i.IdProdutoCompoe != null))
                        {
                            produtoFilho.IsSelected = false;
                            produtoFilho.QuantidadeView = "0";
                        }
                    }
                }
            }
        }

        private void Quantidade_Focused(object sender, FocusEventArgs e)
        {

        }

        /// <summary>
        /// Clears the highlight so the row can be tapped again and does not stay selected. A null
        /// item means there is nothing to clear.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            ((ListView)sender).SelectedItem = null; // de-select the row
        }

        #endregion Constructors

        #region Methods

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing can run more than once for the same page, so removing each handler
            // before adding it prevents duplicate subscriptions.
            SearchBar.TextChanged -= SearchBar_TextChanged;
            SearchBar.TextChanged += SearchBar_TextChanged;

            ButtonConfirm.Clicked -= ButtonConfirm_Clicked;
            ButtonConfirm.Clicked += ButtonConfirm_Clicked;
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The search is sent through EventQueue, tagged ListaProduto. It then runs on the main
            // thread, because Search assigns ItemsSource.
            EventQueue.Enqueue(new ExtendedEvent(() =>
            {
                Device.BeginInvokeOnMainThread(new Action(Search));
            }, TipoExtendedEvent.ListaProduto));
        }

        private void Search()
        {
            // Matches the search text as a substring, ignoring accents and case, against
            // DescricaoProduto or the main product's description. Empty text matches every item,
            // since Contains("") is true. The sort keys are the same as in the constructor.
            ListView.ItemsSource = Items.Where(i => i.DescricaoProduto.RemoveDiacritics().ToLower().Contains(SearchBar.Text.RemoveDiacritics().ToLower()) || (i.ProdutoPrincipal != null && i.ProdutoPrincipal.Descricao.RemoveDiacritics().ToLower().Contains(SearchBar.Text.RemoveDiacritics().ToLower())))
                .ToList()
                .OrderBy(i => string.IsNullOrEmpty(i.QuantidadeView))
                .ThenByDescending(i => i.Fator)
                .ThenBy(i => !i.IsSelected).ThenBy(i => (!string.IsNullOrEmpty(i.ProdutoPrincipal?.Descricao)) ? i.ProdutoPrincipal?.Descricao : i.DescricaoProduto)
                .ToExtendedList();
        }

        private void OnConfirmed()
        {
            if (_onConfirmed)
                return;

            _onConfirmed = true;

            // For each non-empty quantity that passes CheckLastCharIsDot, the last character is
            // removed before subscribers see the value.
            foreach (AtividadeLancamentoProdutoViewModel atividadeLancamentoProdutoViewModel in Items.Where(j => !string.IsNullOrEmpty(j.QuantidadeView) && j.QuantidadeView.CheckLastCharIsDot()))
            {
                atividadeLancamentoProdutoViewModel.QuantidadeView = atividadeLancamentoProdutoViewModel.QuantidadeView.RemoveLastChar();
            }

            Confirmed?.Invoke(this, EventArgs.Empty);
            _onConfirmed = false;
        }

        protected override void OnDisappearing()
        {
            // Confirming on disappear means that leaving the page by any route still raises
            // Confirmed.
            OnConfirmed();
            base.OnDisappearing();
        }

        /// <summary>
        /// Blocks repeated taps while the navigation pop is awaited.
        /// </summary>
        private bool _buttonNext_Clicked;

        private async void ButtonConfirm_Clicked(object sender, EventArgs e)
        {
            if (_buttonNext_Clicked) return;

            _buttonNext_Clicked = true;

            OnConfirmed();

            await App.NavigationPopAsync();

            // Reset only after the pop completes.
            _buttonNext_Clicked = false;
        }

        /// <summary>
        /// Logs the exception with this page's type name as the category.
        /// </summary>
        public void LogCrash(Exception e, string subCategory)
            => Crash.Log(e, GetType().Name, subCategory);

        #endregion
    }
}
