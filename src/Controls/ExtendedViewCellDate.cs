/*
 * Builds a table cell with an uppercased date caption on the left and, on the right, a date picker
 * using the app's date format and set to the current date. The constructor runs Init to build the
 * view and then attaches an empty Tapped handler. DatePicker exposes the picker, but assigning a
 * new one after construction does not replace the instance already placed in the grid.
 */
using FENLEVIA.App.Resources;
using System;
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    public class ExtendedViewCellDate : ViewCell
    {
        private DatePicker _datePicker;

        public void Init()
        {
            // Picker
            _datePicker = new ExtendedDatePicker
            {
                Format = AppResources.DateFormat,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Date = DateTime.Now,
            };

            var gestures_time = _datePicker.GestureRecognizers;

            // Label
            Label labelTime = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = AppResources.Data.ToUpper(),
                FontSize = 16
            };

            // Conteiner
            var grid = new Grid
            {
                Padding = new Thickness(10, 0, 10, 0),
                Margin = new Thickness(5, 0, 0, 0)
            };
            // The Auto column sizes to the caption, and the Star column takes the remaining width,
            // where the picker is pushed to the end.
            grid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Auto },
                // ELemento que ira regular o tamanho do grid
                new ColumnDefinition { Width = GridLength.Star },
            };
            // A single Star row lets both stacks centre vertically within the cell height.
            grid.RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = GridLength.Star } };

            // Layout Picker
            var stackButtons = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Children = { DatePicker }
            };

            // Layout Label
            var stackLabels = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Children = { labelTime }
            };

            grid.Children.Add(stackLabels, 0, 0);
            grid.Children.Add(stackButtons, 1, 0);

            // Atribuir pro ViewCell
            View = grid;
        }

        public ExtendedViewCellDate()
        {
            // Init must run here because it creates the picker that the DatePicker property
            // returns.
            Init();
            // Removing the handler before adding it leaves exactly one subscription.
            this.Tapped -= ExtendedViewCellDate_Tapped;
            this.Tapped += ExtendedViewCellDate_Tapped;
        }

        private void ExtendedViewCellDate_Tapped(object sender, EventArgs e)
        {

        }

        public DatePicker DatePicker
        {
            get { return _datePicker; }
            set { _datePicker = value; }
        }
    }
}
