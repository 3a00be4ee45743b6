using FENLEVIA.App.Utilities;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    /// <summary>
    /// Bar of buttons docked at the bottom and laid out three per row, with the buttons, grid and
    /// bar all in the primary color.
    /// </summary>
    public class BottomNavigation : StackLayout
    {
        public List<Button> Buttons { get; set; }

        public BottomNavigation(params Button[] buttons)
        {
            Buttons = new List<Button>();
            Buttons.AddRange(buttons);
            this.VerticalOptions = LayoutOptions.End;
            this.HorizontalOptions = LayoutOptions.CenterAndExpand;

            // Criar um grid que quebra linha a cada 3 botões
            Grid gridButtons = new Grid();
            ColumnDefinitionCollection gridStarColumns = new ColumnDefinitionCollection();

            // With no buttons nothing is added, so the bar stays empty and keeps its default
            // background.
            if (Buttons.Any())
            {
                // Popular grid de colunas e definir as cores dos botões
                foreach (Button button in Buttons)
                {
                    button.BackgroundColor = Color.FromHex(Constants.Color.Primary);
                    // One star column is made per button, up to the three columns 0 to 2 used
                    // for placement.
                    if (gridStarColumns.Count < 3)
                        gridStarColumns.Add(new ColumnDefinition { Width = GridLength.Star });
                }

                gridButtons.ColumnDefinitions = gridStarColumns;

                // Contador de colunas e linhas
                int columnCount = 0;
                int rowCount = 0;

                // Button i lands at column i % 3, row i / 3; e.g. the fifth button (index 4) goes
                // to column 1, row 1.
                foreach (Button button in Buttons)
                {
                    // Ao chegar em 3 colunas incrementar linha e zerar coluna
                    if (columnCount == 3)
                    {
                        columnCount = 0;
                        rowCount++;
                    }

                    // Atribuir botão ao Grid
                    gridButtons.Children.Add(button, columnCount, rowCount);
                    columnCount++;
                }

                gridButtons.BackgroundColor = Color.FromHex(Constants.Color.Primary);
                this.BackgroundColor = Color.FromHex(Constants.Color.Primary);

                this.Children.Add(gridButtons);
            }
        }
    }
}
