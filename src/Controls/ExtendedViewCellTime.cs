/*
 * Builds a table cell with an uppercased caption on the left and a time picker on the right. The
 * caption comes from the placeholder given to the constructor, which stores it and then runs Init.
 * TimePicker exposes the picker, but assigning a new one after construction does not replace the
 * instance already placed in the grid.
 */
using FENLEVIA.App.Resources;
using System;
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    public class ExtendedViewCellTime : ViewCell
    {
        private ExtendedTimePicker _timePicker;
        /// <summary>
        /// This must be set before Init runs, because Init calls ToUpper on it; a null placeholder
        /// makes Init throw.
        /// </summary>
        private readonly string _placeholder;

        void Init()
        {
            // Picker
            _timePicker = new ExtendedTimePicker
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            // Label
            Label labelTime = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = _placeholder.ToUpper(),
                FontSize = 16
            };

            // Conteiner
            var grid = new Grid
            {
                Padding = new Thickness(10, 0, 10, 0),
                Margin = new Thickness(5, 0, 0, 0)
            };
            // The Auto column fits the caption, and the Star column fills the remaining width with
            // the picker aligned to its end.
            grid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Auto },
                // ELemento que ira regular o tamanho do grid
                new ColumnDefinition { Width = GridLength.Star },
            };
            grid.RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = GridLength.Star } };

            // Layout Picker
            var stackButtons = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Children = { TimePicker }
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

        public ExtendedViewCellTime(string placeholder)
        {
            // Assigned before Init because the caption label reads it during construction.
            _placeholder = placeholder;
            Init();
            // Removing the handler before adding it leaves exactly one subscription.
            this.Tapped -= ExtendedViewCellTime_Tapped;
            this.Tapped += ExtendedViewCellTime_Tapped;
        }

        private void ExtendedViewCellTime_Tapped(object sender, EventArgs e)
        {

        }

        public ExtendedTimePicker TimePicker
        {
            get { return _timePicker; }
            set { _timePicker = value; }
        }


    }
}
