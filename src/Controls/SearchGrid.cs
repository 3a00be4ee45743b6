using System;
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    /// <summary>
    /// The search bar of a list page, with an optional "select all" switch beside it. The page
    /// keeps its own handlers on the search bar; toggled receives the switch's changes.
    /// </summary>
    public class SearchGrid : Grid
    {
        public SearchGrid(SearchBar searchBar, bool showSwitch = false, bool switchValue = false, EventHandler<ToggledEventArgs> toggled = null)
        {
            VerticalOptions = LayoutOptions.Start;
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
            };

            Children.Add(searchBar, 0, 0);

            if (showSwitch)
            {
                var switchControl = new Switch
                {
                    IsToggled = switchValue,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 10, 0)
                };

                // Attached after the start value is set, so building the grid raises no toggle.
                switchControl.Toggled += toggled;

                Children.Add(switchControl, 1, 0);
            }
        }
    }
}
