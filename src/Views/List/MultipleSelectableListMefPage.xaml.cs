/*
 * A Xamarin.Forms page that lets the user switch a selection flag on each item, filter the list by
 * text, set or clear every filtered item at once, and report back through the Confirmed event. The
 * constructor sorts the items, builds the search header, the list and the confirm button in code,
 * and binds the list to the page's own Items. OnAppearing attaches the search and button handlers.
 * Typing refilters into FilteredItems and the list source, and the header switch acts on
 * FilteredItems. Confirmed is raised both from the confirm button and from OnDisappearing.
 */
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
    public partial class MultipleSelectableListMefPage : ContentPage, FENLEVIA.App.Abstractions.Services.ICrash
    {
        /// <summary>
        /// Set only while Confirmed handlers run, so a nested call to OnConfirmed from inside a
        /// handler is ignored.
        /// </summary>
        bool _onConfirmed;
        public event EventHandler Confirmed;
        Button ButtonConfirm { get; set; }
        ListView ListView { get; set; }
        SearchBar SearchBar { get; set; }
        public List<AtividadeLancamentoMefViewModel> Items { get; }
        /// <summary>
        /// Starts as the same list instance as Items. After typing it holds the current search
        /// result, which is what the header switch changes.
        /// </summary>
        public List<AtividadeLancamentoMefViewModel> FilteredItems{ get; set; }

        public MultipleSelectableListMefPage(string title, IEnumerable<AtividadeLancamentoMefViewModel> list)
        {
            Title = title;
            // Selected items come first, because false sorts before true and the key is
            // !IsSelected. Default activities come next, then items by description. For example,
            // an unselected default "B" comes before an unselected non-default "A".
            Items = list
                .OrderBy(i=> !i.IsSelected)
                .ThenBy(i =>  !i.AtividadeDefault)
                .ThenBy(i => i.DescricaoMef)
                .ToList();

            FilteredItems = Items;

            SearchBar = new SearchBar
            {
                Placeholder = AppResources.SearchText,
                VerticalOptions = LayoutOptions.Start
            };

            ListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                Margin = new Thickness(10),
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(() =>
                {
                    var label_0 = new Label();
                    label_0.SetBinding(Label.TextProperty, "IdMef");
                    // IdMef is bound but kept hidden, so only the description shows.
                    label_0.IsVisible = false;

                    var label_1 = new Label
                    {
                        FontSize = 13,
                        TextColor = Color.FromHex(Constants.Color.Primary)
                    };
                    label_1.SetBinding(Label.TextProperty, "DescricaoMef");

                    var switch_0 = new Switch();
                    // TwoWay so that flipping the switch writes IsSelected back to the view model.
                    switch_0.SetBinding(Switch.IsToggledProperty, "IsSelected", BindingMode.TwoWay);

                    var grid_0 = new Grid
                    {
                        Margin = new Thickness(0, 5, 0, 5),
                        ColumnDefinitions =
                        new ColumnDefinitionCollection()
                        {
                            new ColumnDefinition
                            {
                                Width = GridLength.Star
                            },
                            new ColumnDefinition
                            {
                                Width = GridLength.Auto
                            }
                        },
                        Padding = new Thickness(0, 5),
                        Children =
                    {
                        new StackLayout
                        {
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Children =
                            {
                                label_0,
                                label_1
                            }
                        }
                    }
                    };

                    // The switch goes in column 1 (Auto width), row 0, while the text stack fills
                    // the star column 0.
                    grid_0.Children.Add(switch_0, 1, 0);

                    var cell = new ExtendedViewCell
                    {
                        View = grid_0
                    };

                    // Tapping anywhere on the cell flips the same flag the switch is bound to.
                    cell.Tapped += (sender, args) =>
                    {
                        var viewModel = (AtividadeLancamentoMefViewModel)((ExtendedViewCell)sender).BindingContext;
                        viewModel.IsSelected = !viewModel.IsSelected;
                    };

                    return cell;
                })
            };

            ListView.ItemTapped += ListView_ItemTapped;
            // The binding resolves against the page itself, because BindingContext is set to this
            // just below.
            ListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Items");

            BindingContext = this;

            ButtonConfirm = new ExtendedButton
            {
                Text = FontAwesome.Check,
                FontFamily = "FontAwesome",
                FontSize = 30
            };

            {
                var stackLayout = new StackLayout();
                // The header switch starts on only if every item is selected, and All returns true
                // for an empty list. Its handler writes the switch value to FilteredItems only, so
                // items hidden by the search keep their state.
                stackLayout.Children.Add(new SearchGrid(SearchBar, true, Items.All(i=>i.IsSelected), (s, e) =>
                {
                    foreach (var item in FilteredItems)
                        item.IsSelected = e.Value;
                }));

                stackLayout.Children.Add(ListView);
                stackLayout.Children.Add(new BottomNavigation(ButtonConfirm));

                stackLayout.BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor);
                Content = stackLayout;
            }
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            ((ListView)sender).SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Removing before adding keeps each handler attached once, even though OnAppearing
            // runs every time the page is shown.
            SearchBar.SearchButtonPressed -= SearchBar_SearchButtonPressed;
            SearchBar.SearchButtonPressed += SearchBar_SearchButtonPressed;

            SearchBar.TextChanged -= SearchBar_TextChanged;
            SearchBar.TextChanged += SearchBar_TextChanged;

            ButtonConfirm.Clicked -= ButtonConfirm_Clicked;
            ButtonConfirm.Clicked += ButtonConfirm_Clicked;
        }

        void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {

        }

        async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke waits briefly, then filters using whatever SearchBar.Text holds at
            // that moment.
            await Task.Delay(100);
            // Both sides have diacritics removed and are lowercased, so the match is an accent-
            // and case-insensitive substring test.
            var filtrados = Items.Where(i => FENLEVIA.App.Utilities.String.RemoveDiacritics(i.DescricaoMef).ToLower().Contains(FENLEVIA.App.Utilities.String.RemoveDiacritics(SearchBar.Text).ToLower()));

            FilteredItems = filtrados.ToList();
            // Setting ItemsSource directly replaces the Items binding with the lazy query, while
            // FilteredItems keeps a materialized copy.
            ListView.ItemsSource = filtrados;
        }

        void OnConfirmed()
        {
            if (_onConfirmed)
                return;

            _onConfirmed = true;
            Confirmed?.Invoke(this, EventArgs.Empty);
            _onConfirmed = false;
        }

        protected override void OnDisappearing()
        {
            // Leaving the page by any route raises Confirmed, so handlers see the final selection
            // even without the button.
            OnConfirmed();
            base.OnDisappearing();
        }

        bool _buttonNext_Clicked;
        async void ButtonConfirm_Clicked(object sender, EventArgs e)
        {
            // Ignores repeated taps until the navigation pop has finished.
            if (_buttonNext_Clicked)
                return;

            _buttonNext_Clicked = true;
            OnConfirmed();
            await App.NavigationPopAsync(true);
            _buttonNext_Clicked = false;
        }

        /// <summary>
        /// Reports exceptions under this page's type name, with the caller's subcategory.
        /// </summary>
        public void LogCrash(Exception e, string subCategory) =>
            Crash.Log(e, this.GetType().Name, subCategory);
    }
}
