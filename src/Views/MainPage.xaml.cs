/*
 * Hosts the app's master-detail shell, shown split in landscape, and logs crashes under its type
 * name. Its lifecycle overrides only forward to the base class.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEVIA.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage, Abstractions.Services.ICrash
    {
        public MainPage()
        {
            InitializeComponent();

            // SplitOnLandscape shows the master pane beside the detail in landscape only.
            MasterBehavior = MasterBehavior.SplitOnLandscape;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        public void LogCrash(Exception e, string subCategory)
        {
            Utilities.Helpers.Crash.Log(e, GetType().Name, subCategory);
        }
    }
}
