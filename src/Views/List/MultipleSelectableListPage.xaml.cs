/*
 * A generic page lists wrapped items, each with a switch, and tracks which ones the user selects.
 * The user can flip a row by tapping it or its switch, filter the rows with a search bar, and flip
 * every shown row with a select-all toggle. The constructor builds the whole view in code. Items
 * stays the full sorted list, while FilteredItems follows what the current search shows. Searches
 * are queued through EventQueue and run on the main thread. Confirmed is raised from the confirm
 * button or when the page disappears, and flags stop re-entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConfigListaExibicao = FENLEVIA.App.Utilities.Helpers.ConfigListaExibicao;

namespace FENLEVIA.App.Views.List
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class MultipleSelectableListPage<T> : ContentPage, ICrash where T : IEntityDescricao
    {

        public event EventHandler Confirmed;

        /// <summary>
        /// Set from the constructor argument and cleared by OnConfirmed, so a confirmation made
        /// through the button is not raised again when the page then disappears.
        /// </summary>
        private bool _confirmOnDisappearing;
        private readonly bool _allowConfirm;
        /// <summary>
        /// True only while AfterItemSelected handlers run, so a selection change made by a handler
        /// is not raised again.
        /// </summary>
        private bool _itemSelected;
        /// <summary>
        /// Blocks OnConfirmed from re-entering while Confirmed handlers are still running.
        /// </summary>
        private bool _onConfirmed;
        /// <summary>
        /// Ignores further confirm clicks until the pop navigation has finished.
        /// </summary>
        private bool _buttonNext_Clicked;

        public event EventHandler<SelectedItemChangedEventArgs> AfterItemSelected;
        private Button ButtonConfirm { get; set; }
        private ListView ListView { get; set; }
        private SearchBar SearchBar { get; set; }

        /// <summary>
        /// The full sorted list, never replaced after construction, so selection state read through
        /// SelectedItems includes rows hidden by a search.
        /// </summary>
        public List<Controls.SelectableItemWrapper<T>> Items { get; }
        /// <summary>
        /// Starts as the same list instance as Items and is replaced by each search; the select-all
        /// toggle acts only on these rows.
        /// </summary>
        public List<Controls.SelectableItemWrapper<T>> FilteredItems { get; set; }

        public List<Controls.SelectableItemWrapper<T>> SelectedItems
        {
            get
            {
                // Read from Items rather than FilteredItems, so hidden rows still count; a new
                // list is built on each read.
                return new List<Controls.SelectableItemWrapper<T>>(Items.Where(i => i.IsSelected));
            }
        }


        public MultipleSelectableListPage(string title, IEnumerable<Controls.SelectableItemWrapper<T>> list, bool confirmOnDisappearing = true, bool allowConfirm = true, string idPropertyName = "Id")
        {
            _confirmOnDisappearing = confirmOnDisappearing;
            _allowConfirm = allowConfirm;

            Title = title;

            // Ordering by !IsSelected puts selected rows first because false sorts before true.
            // For example, [B off, A on, C on] becomes A, C, B, with description as the tiebreak.
            FilteredItems = Items = list.OrderBy(i => !i.IsSelected).ThenBy(i => i.Item.Descricao).ToList();

            SearchBar = new SearchBar()
            {
                Placeholder = AppResources.SearchText,
                VerticalOptions = LayoutOptions.Start
            };

            ListView = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(() =>
                {
                    var labelId = new Label();
                    // Hidden label bound to a path such as "Item.Id" with the default
                    // idPropertyName.
                    labelId.SetBinding(Label.TextProperty, string.Format("{0}.{1}", nameof(Controls.SelectableItemWrapper<T>.Item), idPropertyName));
                    labelId.IsVisible = false;

                    var labelText = new Label
                    {
                        FontSize = 13,
                        TextColor = Color.FromHex(Constants.Color.Primary)
                    };
                    labelText.SetBinding(Label.TextProperty, string.Format("{0}.{1}", nameof(Controls.SelectableItemWrapper<T>.Item), nameof(IEntityDescricao.Descricao)));

                    var switchControl = new Switch();
                    // TwoWay, so flipping the switch writes IsSelected back to the wrapper.
                    switchControl.SetBinding(Switch.IsToggledProperty, nameof(Controls.SelectableItemWrapper<T>.IsSelected), BindingMode.TwoWay);

                    Grid viewCellContent = new Grid
                    {
                        RowDefinitions = new RowDefinitionCollection
                        {
                             new RowDefinition{ Height = new GridLength(1, GridUnitType.Star)}
                        },
                        ColumnDefinitions = new ColumnDefinitionCollection
                    {
                         new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Auto)},
                         new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)}
                    },
                        Margin = new Thickness(10, 5, 0, 5),
                        Padding = new Thickness(0, 5),

                        Children = {
                        {new StackLayout
                        {
                           Children = { labelId, labelText} ,
                           VerticalOptions  = LayoutOptions.CenterAndExpand
                        }, 0, 0},
                        {switchControl, 1, 0}
                    }
                    };

                    var viewCell = new ExtendedViewCell()
                    {
                        View = viewCellContent
                    };

                    // Removing the handler before adding it keeps exactly one subscription on the
                    // cell.
                    viewCell.Tapped -= Viewcell_Tapped;
                    viewCell.Tapped += Viewcell_Tapped;

                    return viewCell;
                })
            };

            ListView.ItemTapped -= ListView_ItemTapped;
            ListView.ItemTapped += ListView_ItemTapped;
            // Resolved through BindingContext = this, set just below; Search later assigns
            // ItemsSource directly instead.
            ListView.SetBinding(ListView.ItemsSourceProperty, nameof(Items));
            ListView.ItemSelected -= ListView_ItemSelected;
            ListView.ItemSelected += ListView_ItemSelected;
            BindingContext = this;

            ButtonConfirm = new ExtendedButton
            {
                Text = FontAwesome.Check,
                FontFamily = "FontAwesome",
                FontSize = 30,
                IsVisible = _allowConfirm
            };

            // The select-all toggle starts on only when every item is selected; on an empty list
            // All returns true, so it starts on. Toggling it sets each currently filtered item to
            // the new value.
            SearchGrid switchControlSelectAll = new SearchGrid(SearchBar, true, Items.All(i => i.IsSelected), new EventHandler<ToggledEventArgs>((s, e) =>
              {
                  foreach (Controls.SelectableItemWrapper<T> item in FilteredItems)
                  {
                      item.IsSelected = e.Value;
                  }
              }));



            Content = new StackLayout
            {

                Children =
                {
                    switchControlSelectAll,
                    ListView,
                    new BottomNavigation(new Button[] { ButtonConfirm })
                },
                BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor)
            };
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (_itemSelected)
                return;

            _itemSelected = true;

            AfterItemSelected?.Invoke(this, e);

            _itemSelected = false;
        }

        private void Viewcell_Tapped(object sender, EventArgs e)
        {
            // Tapping anywhere on the row flips the selection, the same as using the switch.
            Controls.SelectableItemWrapper<T> selectableItem = (Controls.SelectableItemWrapper<T>)((ExtendedViewCell)sender).BindingContext;
            selectableItem.IsSelected = !selectableItem.IsSelected;

            // If the cell's grid has an ExtendedEntry as a direct child, focus is moved to it
            // after the toggle.
            ExtendedEntry entryTabSeq = (ExtendedEntry)((Grid)((ExtendedViewCell)sender).View).Children.FirstOrDefault(i => i.GetType() == typeof(ExtendedEntry));

            if (entryTabSeq != null)
                entryTabSeq.Focus();
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing SelectedItem after a tap removes the row highlight.
            if (e.Item == null)
                return;

            ((ListView)sender).SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Handlers are attached here with remove-then-add, so appearing several times does not
            // stack subscriptions.
            SearchBar.TextChanged -= SearchBar_TextChanged;
            SearchBar.TextChanged += SearchBar_TextChanged;

            ButtonConfirm.Clicked -= ButtonConfirm_Clicked;
            ButtonConfirm.Clicked += ButtonConfirm_Clicked;
        }

        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each text change queues one search of type ListaLote; the search itself is posted to
            // the main thread because it replaces the ListView's source.
            EventQueue.Enqueue(new ExtendedEvent(() => Device.BeginInvokeOnMainThread(Search), TipoExtendedEvent.ListaLote));
        }

        private void Search()
        {
            try
            {
                // PlanejamentoDTO lists use the settings-based helper with the lowercased,
                // accent-stripped search text instead of the plain description match below.
                if (typeof(T) == typeof(PlanejamentoDTO))
                {
                    string searchText = Utilities.String.RemoveDiacritics(SearchBar.Text).ToLower();

                    IEnumerable<Controls.SelectableItemWrapper<PlanejamentoDTO>> filteredItems = ConfigListaExibicao.FilterPlanejamentoBasedOnConfig((IEnumerable<Controls.SelectableItemWrapper<PlanejamentoDTO>>)Items, searchText);

                    FilteredItems = (List<Controls.SelectableItemWrapper<T>>)filteredItems;
                    ListView.ItemsSource = filteredItems;
                }
                else
                {
                    // Matching is case- and accent-insensitive on Descricao, so "sao" matches "São
                    // Paulo". Empty text matches every row because Contains("") is true.
                    IEnumerable<Controls.SelectableItemWrapper<T>> filteredItems = Items.Where(i => Utilities.String.RemoveDiacritics(i.Item.Descricao).ToLower().Contains(Utilities.String.RemoveDiacritics(SearchBar.Text).ToLower()));
                    FilteredItems = filteredItems.ToList();
                    // FilteredItems holds a materialized copy of the same wrapper objects the
                    // ListView shows, so select-all changes appear in the visible rows.
                    ListView.ItemsSource = filteredItems;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged under the method name rather than thrown to the text-change
                // handler.
                LogCrash(ex, MethodBase.GetCurrentMethod().Name);
            }
        }

        private void OnConfirmed()
        {
            if (_onConfirmed)
                return;

            // Cleared first, so a later OnDisappearing does not raise Confirmed a second time.
            _confirmOnDisappearing = false;
            _onConfirmed = true;

            Confirmed?.Invoke(this, EventArgs.Empty);

            _onConfirmed = false;
        }

        protected override void OnDisappearing()
        {
            // Leaving the page by back navigation also confirms, unless confirmOnDisappearing was
            // false or a confirmation already ran.
            if (_confirmOnDisappearing)
                OnConfirmed();

            base.OnDisappearing();
        }

        private async void ButtonConfirm_Clicked(object sender, EventArgs e)
        {
            if (_buttonNext_Clicked)
                return;

            _buttonNext_Clicked = true;

            // Confirmed is raised before the pop, so the OnDisappearing triggered by the pop finds
            // the flag cleared and does not repeat it.
            OnConfirmed();
            await App.NavigationPopAsync(true);

            _buttonNext_Clicked = false;
        }

        public void LogCrash(Exception e, string subCategory)
        {
            // Logged under the runtime type name of this page, with the given subcategory.
            Crash.Log(e, GetType().Name, subCategory);
        }
    }
}
