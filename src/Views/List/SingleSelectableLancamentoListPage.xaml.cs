/*
 * Builds, entirely in code, a page that lists activity entries sorted by start date and then by
 * the activity's Padrao value, with a search bar above the list that narrows it. The constructor
 * creates the controls, binds the list to Items with the page itself as binding context, and
 * stacks the search bar over the list. OnAppearing attaches the search and tap handlers. Typing
 * filters the full Items list through ConfigListaExibicao and swaps the list's source, and a tap
 * is forwarded to whoever subscribed to Confirm. Exceptions in either handler are logged through
 * Crash instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Utilities.Helpers;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Services;
using FENLEVIA.App.Utilities;
using Constants = FENLEVIA.App.Constants;
using String = FENLEVIA.App.Utilities.String;

namespace FENLEVIA.App.Views.List
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleSelectableLancamentoListPage : ContentPage, ICrash
    {
        /// <summary>
        /// Raised with the list view as sender and the original ItemTappedEventArgs, so subscribers
        /// read the chosen entry from e.Item.
        /// </summary>
        public EventHandler Confirm;
        /// <summary>
        /// Guard that drops a tap arriving while a previous tap is still being handled by Confirm
        /// subscribers.
        /// </summary>
        private bool _listView_ItemTapped = false;

        public SingleSelectableLancamentoListPage(IEnumerable<AtividadeLancamentoListItemDTO> list, string title = null)
        {
            Title = string.IsNullOrEmpty(title) ? AppResources.MenuLancamentos : title;

            // ThenBy only orders entries whose DataInicial values are equal; an entry with a null
            // Atividade makes this sort throw, because Padrao is read on it.
            Items = list.OrderBy(i => i.DataInicial).ThenBy(i=>i.Atividade.Padrao).ToList();
            // FilteredItems starts as the same list instance as Items, not a copy.
            FilteredItems = Items;
            
            SearchBar = new SearchBar
            {
                Placeholder = AppResources.SearchText,
                VerticalOptions = LayoutOptions.Start
            };
            
            ListView = new ListView
            {
                Margin = new Thickness(10),
                BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor),
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(() =>
                {
                    BackgroundColor = Color.Transparent;

                    var idlabel = new Label();
                    // Hidden label that carries the entry's Id in the cell without showing it.
                    idlabel.SetBinding(Label.TextProperty, nameof(AtividadeLancamentoListItemDTO.Id));
                    idlabel.IsVisible = false;
                    
                    var pdlabel = new Label
                    {
                        FontSize = 13,
                        TextColor = Color.FromHex(Constants.Color.Primary)
                    };

                    pdlabel.SetBinding(Label.TextProperty, nameof(AtividadeLancamentoListItemDTO.Descricao));
                    var gridViewContent = new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection()
                        {
                            new ColumnDefinition{Width = GridLength.Star},
                            new ColumnDefinition{Width = GridLength.Auto}
                        },
                        RowDefinitions = new RowDefinitionCollection
                        {
                            new RowDefinition()
                            {Height = new GridLength(1, GridUnitType.Auto)},
                        },
                        Margin = new Thickness {Left = 10, Bottom = 5, Top = 5},
                        Padding = new Thickness() {Bottom = 5, Top = 5},

                        Children =
                        {
                            new StackLayout
                            {
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                Children =
                                {
                                    idlabel,
                                    pdlabel
                                }
                            }
                        }
                    };
                    

                    return new ExtendedViewCell
                    {
                        View = gridViewContent
                    };
                })
            };
            // The path resolves against the page once BindingContext is set below, so the list
            // initially shows the sorted Items.
            ListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(Items));

            BindingContext = this;
            
            var stackLayout = new StackLayout();
            stackLayout.Children.Add(SearchBar);
            stackLayout.Children.Add(ListView);
            stackLayout.BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor);
            Content = stackLayout;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Removing before adding keeps exactly one subscription even though OnAppearing runs
            // each time the page is shown again.
            ListView.ItemTapped -= ListView_ItemTapped;
            ListView.ItemTapped += ListView_ItemTapped;
            
            SearchBar.TextChanged -= SearchBar_TextChanged;
            SearchBar.TextChanged += SearchBar_TextChanged;
        }
        
        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Accents are stripped and the text lowercased, so for example "Lançamento" is
                // searched as "lancamento".
                var filterstring = String.RemoveDiacritics(SearchBar.Text).ToLower();
                // Filtering always starts from the full sorted Items, so deleting search text
                // widens the results again.
                var list = ConfigListaExibicao.FilterAtividadeLancadaBasedOnConfig(Items, filterstring);

                // If the filter returns something other than a List, this cast throws and the
                // exception is logged, leaving the current list shown.
                FilteredItems = (List<AtividadeLancamentoListItemDTO>) list;
                // Setting ItemsSource directly replaces the earlier binding to Items.
                ListView.ItemsSource = list;
            }
            catch (Exception exp)
            {
                LogCrash(exp, MethodBase.GetCurrentMethod().Name);
            }
        }
        
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                if (_listView_ItemTapped) return;
                // Set before invoking Confirm and cleared afterwards, so a tap raised during a
                // subscriber's work returns early.
                _listView_ItemTapped = true;

                if (sender != null)
                    Confirm?.Invoke(sender, e);

                _listView_ItemTapped = false;
            }
            catch (Exception exp)
            {
                // Cleared on failure too, so one failing subscriber does not block all later taps.
                _listView_ItemTapped = false;
                LogCrash(exp, nameof(ListView_ItemTapped));
            }
        }

        #region ICrash Implementation
        public void LogCrash(Exception e, string subCategory)
        {
            // Logged under the page's runtime type name, with the caller's method name as the
            // subcategory.
            Crash.Log(e, GetType().Name, subCategory);
        }
        #endregion

        #region View Elements' Properties

        private ListView ListView { get; set; }
        
        private SearchBar SearchBar { get; set; }
        
        /// <summary>
        /// Read-only after construction; it holds the full sorted list that every search filters
        /// from.
        /// </summary>
        public List<AtividadeLancamentoListItemDTO> Items { get; }
        public List<AtividadeLancamentoListItemDTO> FilteredItems { get; set; }
        #endregion
    }
}
