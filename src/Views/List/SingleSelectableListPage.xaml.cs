/*
 * Shows a searchable list from which the user picks one item by tapping; every item is cast to
 * IEntityDescricao, so each must implement it or sorting and filtering throw InvalidCastException.
 * The constructor builds the search bar and list in code and binds the list to the page's own
 * Items, because the page is its own BindingContext. OnAppearing attaches the handlers. Typing
 * narrows the visible items, and a tap raises Confirmed and, unless disabled, pops the page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using System.Collections.Generic;

namespace FENLEVIA.App.Views.List
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    internal class SingleSelectableListPage<T> : ContentPage, ICrash
    {
        private readonly bool _popPageOnConfirm;
        private bool _listView_ItemTapped;

        public event EventHandler Confirmed;

        private ListView ListView { get; set; }
        private SearchBar SearchBar { get; set; }

        public List<T> Items { get; set; }

        public SingleSelectableListPage(string title, IEnumerable<T> list, bool popPageOnConfirm = true, bool sort = true)
        {
            _popPageOnConfirm = popPageOnConfirm;

            Title = title;
            // Items is a fresh copy, sorted by Descricao when sort is true and kept in input order
            // otherwise; filtering reads this full copy each time.
            Items = sort ? 
                new List<T>(list.ToList().OrderBy(i => ((IEntityDescricao)i).Descricao)) :
                new List<T>(list.ToList());

            SearchBar = new SearchBar
            {
                Placeholder = AppResources.SearchText,
                VerticalOptions = LayoutOptions.Start
            };
            SearchBar.SetBinding(Xamarin.Forms.SearchBar.TextProperty, "Descricao");

            ListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                Margin = new Thickness(10),
                BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor),
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(() =>
                {
                    BackgroundColor = Color.Transparent;

                    // The hidden label only carries the item's Id and is never shown.
                    var id = new Label();
                    id.SetBinding(Label.TextProperty, "Id");
                    id.IsVisible = false;

                    var text = new Label
                    {
                        FontSize = 13,
                        TextColor = Color.FromHex(Constants.Color.Primary),
                    };

                    text.SetBinding(Label.TextProperty, "Descricao");

                    var grid = new Grid
                    {
                        Margin = new Thickness(0, 5, 0, 5),
                        ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition {Width = GridLength.Star},
                            new ColumnDefinition {Width = GridLength.Auto}
                        },
                        Padding = new Thickness(0, 5),
                        Children =
                            {
                                new StackLayout
                                {
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    Children =
                                    {
                                        id,
                                        text
                                    }
                                }
                            }
                    };

                    return new ExtendedViewCell { View = grid };
                })
            };

            // The path "Items" is resolved against the page itself once BindingContext is set
            // below.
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

            // Detaching before attaching keeps a single subscription per event when OnAppearing
            // runs again, for example after returning to this page.
            ListView.ItemTapped -= ListView_ItemTapped;
            ListView.ItemTapped += ListView_ItemTapped;

            SearchBar.SearchButtonPressed -= SearchBar_SearchButtonPressed;
            SearchBar.SearchButtonPressed += SearchBar_SearchButtonPressed;

            SearchBar.TextChanged -= SearchBar_TextChanged;
            SearchBar.TextChanged += SearchBar_TextChanged;
        }

        void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            
        }



        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // After the delay the filter reads SearchBar.Text again, so it uses the newest text
            // rather than the text of the event that started this call.
            await Task.Delay(100);

            // Both sides go through RemoveDiacritics and ToLower, so case does not affect a match.
            // Empty text keeps every item, because Contains("") is true. The filter replaces
            // ItemsSource directly, and Items is never changed.
            ListView.ItemsSource = Items.Where(i => 
            ((IEntityDescricao)i).Descricao.RemoveDiacritics().ToLower().Contains(SearchBar.Text.RemoveDiacritics().ToLower()));
        }

        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // The flag drops taps that arrive while an earlier tap is still awaiting the pop.
                if (_listView_ItemTapped)
                    return;
                _listView_ItemTapped = true;

                if (sender != null)
                {
                    // Subscribers receive the ListView as sender and EventArgs.Empty; the tapped
                    // item in e.Item is not passed on.
                    OnConfirmed(sender);
                    // The page is popped only after the Confirmed handlers have run.
                    if (_popPageOnConfirm)
                        await App.NavigationPopAsync(true);
                }

                _listView_ItemTapped = false;
            }
			catch (Exception ex)
			{
                // Clearing the flag on failure lets later taps through. The exception is logged
                // rather than rethrown from this async void handler.
                _listView_ItemTapped = false;
                LogCrash(ex, "ListView_ItemTapped");
            }
        }

        private void OnConfirmed(object sender)
        {
            Confirmed?.Invoke(sender, EventArgs.Empty);
        }

        public void LogCrash(Exception ex, string subCategory)
        {
            // The runtime type name is the log category, and the caller supplies the sub-category.
            Crash.Log(ex, GetType().Name, subCategory);
        }
    }
}
