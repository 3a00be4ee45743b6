using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    /// <summary>
    /// ContentPage that says in its constructor whether the navigation bar is shown over it.
    /// </summary>
    public class ExtendedContentPage : ContentPage
    {
        public ExtendedContentPage(bool hasNavigationBar)
        {
            NavigationPage.SetHasNavigationBar(this, hasNavigationBar);
        }
    }
}
