using FENLEVIA.App.Abstractions.Services;
using Xamarin.Forms;

namespace FENLEVIA.App.Views.List
{
    public partial class MultipleSelectableListPage : NavigationPage
    {
    }
}
