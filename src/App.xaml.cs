/*
 * Builds the app's root screen, a master-detail page whose master is a menu and whose detail is a
 * navigation stack rooted at a home page. The constructor sets the localization culture first,
 * then loads the XAML, initializes plugins and helpers, and finally creates the pages, so resource
 * lookups made while the pages are built use the chosen culture. The pages are held in static
 * properties so that other code can navigate through the static helpers below. Those helpers close
 * the menu drawer and apply the shared background colour to the pages they show.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Resources;
using CultureInfo = System.Globalization.CultureInfo;
using Connectivity = Plugin.Connectivity.CrossConnectivity;
using Media = Plugin.Media.CrossMedia;
using FENLEVIA.App.Utilities.Helpers;
using FENLEVIA.App.Views;
using Plugin.Iconize;
using Plugin.Iconize.Fonts;
using DLToolkit.Forms.Controls;
using FENLEVIA.App.Utilities;
using Plugin.Settings.Abstractions;


namespace FENLEVIA.App
{
    public partial class App : Application
    {
        private readonly IAppInfoService _appInfoService;
        private readonly IDatabaseService _databaseService;
        private readonly ILocalizeService _localizeService;
        private readonly ISettings _settings;
        /// <summary>
        /// Backing field for NavigationPage, which restyles the bar on every assignment.
        /// </summary>
        private static NavigationPage _navigationPage;
        public static MasterDetailPage MainPage { get; set; }
        public static MenuPage MenuPage { get; set; }

        public static NavigationPage NavigationPage
        {
            get
            {
                return _navigationPage;
            }

            // Each assignment, including the one in RefreshHomePage, gives the new stack the
            // primary bar colour and the page-background text colour.
            set
            {
                _navigationPage = value;
                _navigationPage.BackgroundColor = Color.FromHex( Constants.Color.Primary );
                _navigationPage.BarTextColor = Color.FromHex( Constants.Color.BackGroundPageColor );
            }
        }

        public static bool RedirectOnHome { get; set; }

        public App( IDatabaseService databaseService,
                    ISettings settings,
                    ILocalizeService localizeService,
                    IAppInfoService appInfoService,
                    IAuthService authService,
                    ISyncService syncService )
        {
            RedirectOnHome = true;
            _databaseService = databaseService;
            _settings = settings;
            _localizeService = localizeService;
            _appInfoService = appInfoService;

            // Runs before InitializeComponent and before any page is created, so the culture is
            // already set when those pages read localized resources.
            SetCulture();

            InitializeComponent();

            Media.Current.Initialize();
            FlowListView.Init();
            FENLEVIA.App.Utilities.Helpers.Settings.Init();
            FENLEVIA.App.Utilities.QrCodeTypes.Init();

            Iconize.With( new FontAwesomeRegularModule() )
                   .With( new FontAwesomeRegularModule() )
                   .With( new FontAwesomeBrandsModule() )
                   .With( new FontAwesomeSolidModule() );


            ConfigListaExibicao.Init();
            EventQueue.Init();

            NavigationPage = new NavigationPage( new HomePage { BackgroundColor = Color.FromHex( Constants.Color.BackGroundPageColor ) } ) { };
            MenuPage = new MenuPage { BackgroundColor = Color.FromHex( Constants.Color.BackGroundPageColor ) };
            // The menu becomes the master and the home stack the detail; base.MainPage is then
            // pointed at the same instance so that the static property and the application's
            // displayed page agree.
            MainPage = new MainPage { Master = MenuPage, Detail = NavigationPage };
            base.MainPage = MainPage;
        }

        public static void SetTitle( string title )
        {
            // Guards against callers that run before the constructor has assigned MainPage.
            if( MainPage != null )
            {
                MainPage.Title = title;
            }
        }

        /// <summary>
        /// Makes the given page the sole page of the stack. It closes the drawer, inserts the page
        /// beneath the current root, then pops to the new root. For example, [Home, A, B] becomes
        /// [P, Home, A, B] and then [P]. First() throws on an empty stack, so this depends on the
        /// stack keeping its root.
        /// </summary>
        public static async Task MenuNavigateNewPage( Page page )
        {
            MainPage.IsPresented = false;
            page.BackgroundColor = Color.FromHex( Constants.Color.BackGroundPageColor );
            Page first = NavigationPage.Navigation.NavigationStack.First();
            NavigationPage.Navigation.InsertPageBefore( page, first );
            await NavigationPage.PopToRootAsync( true );
        }

        /// <summary>
        /// Closes the drawer before popping the top page, so the detail is visible as the previous
        /// page returns.
        /// </summary>
        public static async Task NavigationPopAsync( bool animated = true )
        {
            MainPage.IsPresented = false;
            await NavigationPage.Navigation.PopAsync( animated );
        }

        public static async Task NavigatePushAsync( Page page )
        {
            page.BackgroundColor = Color.FromHex( Constants.Color.BackGroundPageColor );
            MainPage.IsPresented = false;
            await NavigationPage.Navigation.PushAsync( page, true );
        }

        protected override async void OnStart()
        {
            // Hands the stored settings, app info and database services to the shared update
            // routine each time the app starts.
            FENLEVIA.App.Utilities.Helpers.General.PerformUpdateTasks( _settings, _appInfoService, _databaseService );
            base.OnStart();
        }

        protected override void OnSleep()
        {
        }

        protected override async void OnResume()
        {
            base.OnResume();

            await Task.Delay( 10 );
        }

        void SetCulture()
        {
            var assembly = typeof(App).GetTypeInfo().Assembly;
            foreach( string res in assembly.GetManifestResourceNames() )
            {
            }

            // Localization is applied only on iOS and Android; other platforms keep the default
            // culture.
            if( Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android )
            {
                // Determine the correct, supported .NET culture
                var ci = _localizeService.GetCurrentCultureInfo();
                // The resource culture is set before the thread locale; both use the same
                // CultureInfo so that strings and formatting agree.
                AppResources.Culture = ci; // set the RESX for resource localization
                _localizeService.SetLocale( ci ); // set the Thread for locale-aware methods
            }
        }

        /// <summary>
        /// Replaces the detail with a fresh stack rooted at a new HomePage, so any pages pushed
        /// earlier are discarded.
        /// </summary>
        public static void RefreshHomePage()
        {
            NavigationPage = new NavigationPage( new HomePage { BackgroundColor = Color.FromHex( Constants.Color.BackGroundPageColor ) } ) { };
            MainPage.Detail = NavigationPage;
        }

        /// <summary>
        /// Rebuilds the menu and swaps it in as the master, so the menu's contents are created
        /// again.
        /// </summary>
        public static void RefreshMenuPage()
        {
            MenuPage = new MenuPage { BackgroundColor = Color.FromHex( Constants.Color.BackGroundPageColor ) };
            MainPage.Master = MenuPage;
        }
    }
}
