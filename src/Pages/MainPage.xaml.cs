/*
 * Declares MainPage as a class with no members or behaviour of its own.
 */
using FENLEVIA.App.Helpers;
using FENLEVIA.App.Models.LanvevikWeb;
using FENLEVIA.App.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEVIA.App.Pages
{
    public class MainPage
    {
    }
}
