/*
 * A page that lists employee entries with a selection switch and a numeric units field on each
 * row, and reports the user's choices through its Confirmed event. The constructor sorts the
 * items, builds the row template, and wires the select-all grid to whatever is currently filtered.
 * Typing in the search bar rebuilds FilteredItems from Items and swaps the list's source.
 * OnAppearing subscribes the confirm and search handlers. Confirming, whether from the button or
 * from the page disappearing, trims a trailing dot from each units text and then raises Confirmed.
 */
using FFImageLoading.Forms;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEVIA.App.Views.List
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultipleSelectableListFuncionarioPage : ContentPage, ICrash
    {
        #region Private Fields

        /// <summary>
        /// Blocks a second confirm tap while the page is still being popped.
        /// </summary>
        private bool _buttonNext_Clicked;
        /// <summary>
        /// Re-entrancy flag for OnConfirmed, so a Confirmed handler that leads back into
        /// OnConfirmed does not run the trimming and the event again.
        /// </summary>
        private bool _onConfirmed;

        #endregion Private Fields

        #region Public Constructors

        public MultipleSelectableListFuncionarioPage(string title, IEnumerable<AtividadeLancamentoFuncionarioViewModel> list)
        {
            Title = title;

            // Sorting by a bool puts false before true, so `IsSelected == false` puts selected
            // rows first. Within each group, default-activity rows come next and the rest follow
            // alphabetically. Items and FilteredItems start out as the same list instance.
            FilteredItems = Items = list.OrderBy(i => i.IsSelected == false).ThenBy(i => i.AtividadeDefault == false).ThenBy(i => i.NomeFuncionario).ToList();

            SearchBar = new SearchBar()
            {
                Placeholder = AppResources.SearchText,
                VerticalOptions = LayoutOptions.Start
            };

            ListView = new ListView(ListViewCachingStrategy.RetainElement)
            {
                Margin = new Thickness(10),
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(() =>
                {
                    var idLabel = new Label
                    {
                        IsVisible = false
                    };

                    // Hidden label that carries the row's IdFuncionario in the cell's visual tree.
                    idLabel.SetBinding(Label.TextProperty, "IdFuncionario");

                    var viewCellLabel = new Label()
                    {
                        FontSize = 13,
                        TextColor = Color.FromHex(Constants.Color.Primary)
                    };

                    viewCellLabel.SetBinding(Label.TextProperty, "NomeFuncionario");

                    var viewCellLayout = new StackLayout();

                    var quantidadeEntry = new ExtendedEntry
                    {
                        FontSize = 13,
                        Keyboard = Keyboard.Numeric,
                        Placeholder = AppResources.Unidades,
                        TextColor = Color.FromHex(Constants.Color.DarkPrimary)
                    };

                    // The units entry edits the text form UnidadesView. The numeric Unidades value
                    // is reset separately when the switch turns off.
                    quantidadeEntry.SetBinding(Entry.TextProperty, "UnidadesView");

                    var toggleSwitch = new Switch();

                    // TwoWay lets the switch write IsSelected back to the item. Removing the
                    // handler before adding it keeps exactly one Toggled subscription per switch.
                    toggleSwitch.SetBinding(Switch.IsToggledProperty, "IsSelected", BindingMode.TwoWay);
                    toggleSwitch.Toggled -= new EventHandler<ToggledEventArgs>(Sswitch_Toggled);
                    toggleSwitch.Toggled += new EventHandler<ToggledEventArgs>(Sswitch_Toggled);

                    var grid = new Grid
                    {
                        Margin = new Thickness(0, 5, 0, 5),
                        Padding = new Thickness(0, 5),
                        RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                        }
                    };

                    grid.Children.Add(new StackLayout()
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Children =
                        {
                            idLabel,
                            viewCellLabel
                        }
                    }, 0, 0);

                    grid.Children.Add(
                        toggleSwitch, 1, 0);

                    viewCellLayout.Children.Add(quantidadeEntry);

                    grid.Children.Add(
                        viewCellLayout
                        , 0, 1);

                    var viewCell = new ExtendedViewCell
                    {
                        View = grid
                    };

                    // Tapping a row flips IsSelected, and the TwoWay binding moves the switch to
                    // match. Focus is then attempted on an ExtendedEntry.
                    viewCell.Tapped += (sender, args) =>
                    {
                        var item = (AtividadeLancamentoFuncionarioViewModel)((ExtendedViewCell)sender).BindingContext;

                        item.IsSelected = !item.IsSelected;

                        // Only the grid's direct children are searched. When none matches, the
                        // null-conditional call below does nothing.
                        var entry = ((Grid)((ExtendedViewCell)sender).View).Children.FirstOrDefault(i => i.GetType() == typeof(ExtendedEntry));

                        entry?.Focus();
                    };

                    return viewCell;
                })
            };

            ListView.ItemTapped += ListView_ItemTapped;
            // The binding path resolves against the page itself once BindingContext is set just
            // below.
            ListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Items");

            BindingContext = this;

            ButtonConfirm = new ExtendedButton
            {
                Text = FontAwesome.Check,
                FontFamily = "FontAwesome",
                FontSize = 30
            };

            // The select-all control starts on only when every item is selected, which is also
            // true for an empty list. Its callback changes only FilteredItems, so hidden rows keep
            // their state while a search is active.
            var selectOptionGrid = new SearchGrid(SearchBar, true, Items.All(i => i.IsSelected), (s, e) =>
            {
                foreach (var item in FilteredItems)
                    item.IsSelected = e.Value;
            });

            Content = new StackLayout()
            {
                Children =
                {
                    selectOptionGrid,
                    ListView,
                    new BottomNavigation(ButtonConfirm)
                },
                BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor)
            };
        }

        #endregion Public Constructors

        #region Private Properties

        private Button ButtonConfirm { get; set; }

        private ListView ListView { get; set; }

        private SearchBar SearchBar { get; set; }

        private TableView TableView { get; set; }

        #endregion Private Properties

        #region Public Events

        public event EventHandler Canceled;

        public event EventHandler Confirmed;

        #endregion Public Events

        #region Public Properties

        public List<AtividadeLancamentoFuncionarioViewModel> Items { get; }
        public List<AtividadeLancamentoFuncionarioViewModel> FilteredItems { get; set; }

        #endregion Public Properties

        #region Private Methods

        private void Unidades_Unfocused(object sender, FocusEventArgs e)
        {
            if (sender == null)
                return;

            var entry = (Entry)sender;

            // An empty or "0" value is cleared so the placeholder shows instead of a zero.
            var value = entry.GetValue(Entry.TextProperty).ToString();

            if (string.IsNullOrEmpty(value) || value == "0")
                entry.SetValue(Entry.TextProperty, string.Empty);
        }

        private void Unidades_Focused(object sender, FocusEventArgs e)
        {
            if (sender == null)
                return;

            var entry = (Entry)sender;
        }

        private void Sswitch_Toggled(object sender, ToggledEventArgs e)
        {
            var toggleSwitch = (Switch)sender;

            if (toggleSwitch?.BindingContext == null)
                return;

            // Switching a row off resets its numeric Unidades to 0. Switching it on leaves the
            // units untouched.
            if (!toggleSwitch.IsToggled)
            {
                var item = (AtividadeLancamentoFuncionarioViewModel)toggleSwitch.BindingContext;

                item.Unidades = 0;
            }
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing SelectedItem stops the row from staying highlighted after a tap.
            if (e.Item == null)
                return;

            ((ListView)sender).SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing can run several times over the page's life. Each -=/+= pair keeps a
            // single subscription instead of stacking duplicate handlers.
            ButtonConfirm.Clicked -= ButtonConfirm_Clicked;
            ButtonConfirm.Clicked += ButtonConfirm_Clicked;

            SearchBar.TextChanged -= SearchBar_TextChanged;
            SearchBar.TextChanged += SearchBar_TextChanged;
        }

        /// <summary>
        /// Each keystroke starts its own delayed pass, and every pass reads SearchBar.Text as it is
        /// after the delay. Matching ignores case and diacritics, so "jose" matches "José".
        /// </summary>
        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Espera 1 decimo de segundo para continuar a instrução, para dar tempo da busca ser digitada todo.
            await Task.Delay(100);

            var items = Items
                   .Where(i => i.NomeFuncionario.RemoveDiacritics().ToLower()
                   .Contains(SearchBar.Text.RemoveDiacritics().ToLower()));

            // FilteredItems gets a materialized list, which is the set the select-all callback
            // iterates.
            FilteredItems = items.ToList();

            // Assigning ItemsSource directly replaces the value supplied by the "Items" binding
            // for as long as a search result is shown.
            ListView.ItemsSource = items;
        }

        private async void ButtonConfirm_Clicked(object sender, EventArgs e)
        {
            // The flag stays set until the navigation pop finishes.
            if (_buttonNext_Clicked)
                return;

            _buttonNext_Clicked = true;

            OnConfirmed();

            // OnConfirmed has already raised Confirmed at this point, so listeners see the final
            // values before the page is removed.
            await App.NavigationPopAsync(true);

            _buttonNext_Clicked = false;
        }

        private void OnCanceled()
        {
            Canceled?.Invoke(this, EventArgs.Empty);
        }

        private void OnConfirmed()
        {
            if (_onConfirmed)
                return;

            _onConfirmed = true;

            // Each units text ending in a dot loses that dot, so "12." becomes "12". Empty texts
            // are skipped.
            foreach (var itemQnt in Items.Where(j => !string.IsNullOrEmpty(j.UnidadesView) && j.UnidadesView.CheckLastCharIsDot()))
            {
                itemQnt.UnidadesView = itemQnt.UnidadesView.RemoveLastChar();
            }

            Confirmed?.Invoke(this, EventArgs.Empty);

            _onConfirmed = false;
        }

        protected override void OnDisappearing()
        {
            // Confirming here means the selection is reported on any disappearance, not only
            // through the confirm button.
            OnConfirmed();

            base.OnDisappearing();
        }

        public void LogCrash(Exception e, string subCategory)
        {
            // Uses the page's runtime type name as the crash category.
            Crash.Log(e, GetType().Name, subCategory);
        }

        #endregion Private Methods
    }
}
