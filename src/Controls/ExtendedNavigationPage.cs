/*
 * A NavigationPage whose constructors, with or without a root page, both apply a fixed hex bar
 * background colour and white bar text.
 */
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    public class ExtendedNavigationPage : NavigationPage
    {
        public ExtendedNavigationPage()
        {
            SetDefaults();
        }

        public ExtendedNavigationPage(Page root) : base(root)
        {
            SetDefaults();
        }

        private void SetDefaults()
        {
            BarBackgroundColor = Color.FromHex("3c8dbc");
            BarTextColor = Color.White;
        }
    }
}
