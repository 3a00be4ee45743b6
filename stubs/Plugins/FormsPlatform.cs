// Stand-in for a Xamarin.Forms platform (the part that Xamarin.Forms.Platform.Android plays on a
// phone). There is no renderer on this machine: it gives Xamarin.Forms the platform services that
// it asks for, marks pages platform-enabled, raises Appearing when a page becomes the visible one,
// answers alerts and action sheets, and prints what a user would see.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FENLEVIA.App.Plugins
{
    public static class FormsPlatform
    {
        private static Application _application;
        private static readonly List<Timer> _timers = new List<Timer>();
        private static List<Page> _visible = new List<Page>();

        /// <summary>The answers of the next accept/cancel alerts; an empty queue answers cancel.</summary>
        public static Queue<bool> AlertAnswers { get; } = new Queue<bool>();

        /// <summary>The buttons chosen in the next action sheets; an empty queue answers cancel.</summary>
        public static Queue<string> ActionSheetAnswers { get; } = new Queue<string>();

        /// <summary>Every alert shown, as "title: message".</summary>
        public static List<string> Alerts { get; } = new List<string>();

        /// <summary>The page the user sees.</summary>
        public static Page VisiblePage => _visible.LastOrDefault();

        public static event Action<string> Output = Console.WriteLine;

        public static void Init()
        {
            Device.PlatformServices = new PlatformServices();
            Device.SetIdiom( TargetIdiom.Phone );
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();

            MessagingCenter.Unsubscribe<Page, AlertArguments>( typeof( FormsPlatform ), Page.AlertSignalName );
            MessagingCenter.Subscribe<Page, AlertArguments>( typeof( FormsPlatform ), Page.AlertSignalName, ( page, args ) =>
            {
                var answer = args.Accept != null && AlertAnswers.Count > 0 && AlertAnswers.Dequeue();
                Alerts.Add( $"{args.Title}: {args.Message}" );
                Print( $"alert: {args.Title}: {args.Message} [{string.Join( "/", new[] { args.Accept, args.Cancel }.Where( b => b != null ) )}] -> {( answer ? args.Accept : args.Cancel )}" );
                args.SetResult( answer );
            } );

            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>( typeof( FormsPlatform ), Page.ActionSheetSignalName );
            MessagingCenter.Subscribe<Page, ActionSheetArguments>( typeof( FormsPlatform ), Page.ActionSheetSignalName, ( page, args ) =>
            {
                var answer = ActionSheetAnswers.Count > 0 ? ActionSheetAnswers.Dequeue() : args.Cancel;
                Print( $"action sheet: {args.Title} [{string.Join( "/", args.Buttons )}] -> {answer}" );
                args.SetResult( answer );
            } );
        }

        /// <summary>
        /// Takes the application as the platform's own: its pages become platform-enabled, and from
        /// now on the page that becomes visible appears. Call Refresh once the app has started.
        /// </summary>
        public static void Attach( Application application )
        {
            _application = application;
            _visible = new List<Page>();
            Alerts.Clear();
            AlertAnswers.Clear();
            ActionSheetAnswers.Clear();
            Application.Current = application;

            foreach( var element in new Element[] { application }.Concat( application.Descendants() ) )
                Watch( element );
            application.DescendantAdded += ( sender, e ) => Watch( e.Element );
            application.PropertyChanged += ( sender, e ) =>
            {
                if( e.PropertyName == nameof( Application.MainPage ) )
                {
                    Watch( application.MainPage );
                    Refresh();
                }
            };
            application.ModalPushed += ( sender, e ) => { Watch( e.Modal ); Refresh(); };
            application.ModalPopped += ( sender, e ) => Refresh();
        }

        /// <summary>Raises Appearing on the page that is visible now.</summary>
        public static void Refresh()
        {
            if( _application?.MainPage == null )
                return;

            var chain = new List<Page>();
            Collect( _application.MainPage.Navigation.ModalStack.LastOrDefault() ?? _application.MainPage, chain );

            var gone = _visible.Where( p => !chain.Contains( p ) ).Reverse().ToList();
            var come = chain.Where( p => !_visible.Contains( p ) ).ToList();
            _visible = chain;

            foreach( var page in gone )
                page.SendDisappearing();

            if( come.Count > 0 )
                Print( $"page: {VisiblePage.GetType().Name} \"{VisiblePage.Title}\"" );

            foreach( var page in come )
                page.SendAppearing();
        }

        // The pages that show: a flyout shows its detail, a navigation page its current page, and a
        // carousel itself with its current page.
        private static void Collect( Page page, List<Page> chain )
        {
            switch( page )
            {
                case FlyoutPage flyout:
                    Collect( flyout.Detail, chain );
                    break;
                case NavigationPage navigation:
                    Collect( navigation.CurrentPage, chain );
                    break;
                case CarouselPage carousel:
                    chain.Add( carousel );
                    if( carousel.CurrentPage != null )
                        chain.Add( carousel.CurrentPage );
                    break;
                case null:
                    break;
                default:
                    chain.Add( page );
                    break;
            }
        }

        private static void Watch( Element element )
        {
            if( !( element is Page page ) )
                return;

            page.IsPlatformEnabled = true;
            switch( page )
            {
                case NavigationPage navigation:
                    navigation.Pushed -= Navigated;
                    navigation.Pushed += Navigated;
                    navigation.Popped -= Navigated;
                    navigation.Popped += Navigated;
                    navigation.PoppedToRoot -= Navigated;
                    navigation.PoppedToRoot += Navigated;
                    break;
                case FlyoutPage flyout:
                    flyout.PropertyChanged -= DetailChanged;
                    flyout.PropertyChanged += DetailChanged;
                    break;
                case CarouselPage carousel:
                    carousel.CurrentPageChanged -= CurrentPageChanged;
                    carousel.CurrentPageChanged += CurrentPageChanged;
                    break;
            }
        }

        private static void Navigated( object sender, NavigationEventArgs e ) => Refresh();

        private static void CurrentPageChanged( object sender, EventArgs e ) => Refresh();

        private static void DetailChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            if( e.PropertyName == nameof( FlyoutPage.Detail ) )
                Refresh();
        }

        public static void Print( string line )
        {
            Output?.Invoke( line );
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        // Only the members that Xamarin.Forms calls here; the others are never reached.
        private class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;

            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

            public string RuntimePlatform => "Desktop";

            public void BeginInvokeOnMainThread( Action action ) => action();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public double GetNamedSize( NamedSize size, Type targetElementType, bool useOldSizes ) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 12,
                NamedSize.Large => 22,
                _ => 16
            };

            public void StartTimer( TimeSpan interval, Func<bool> callback )
            {
                Timer timer = null;
                timer = new Timer( _ =>
                {
                    // A device runs the callback on its main thread, between the page's own work; here
                    // it runs on a pool thread and may meet a page that is rebuilding its cells, so a
                    // tick that fails so is skipped and the next one runs.
                    bool keepRunning;
                    try
                    {
                        keepRunning = callback();
                    }
                    catch( Exception )
                    {
                        keepRunning = true;
                    }

                    if( !keepRunning )
                    {
                        lock( _timers )
                            _timers.Remove( timer );
                        timer.Dispose();
                    }
                }, null, interval, interval );
                lock( _timers )
                    _timers.Add( timer );
            }

            public SizeRequest GetNativeSize( VisualElement view, double widthConstraint, double heightConstraint ) => new SizeRequest();

            public Ticker CreateTicker() => throw new NotSupportedException();

            public string GetHash( string input ) => throw new NotSupportedException();

            public string GetMD5Hash( string input ) => throw new NotSupportedException();

            public Color GetNamedColor( string name ) => throw new NotSupportedException();

            public Task<Stream> GetStreamAsync( Uri uri, CancellationToken cancellationToken ) => throw new NotSupportedException();

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction( Uri uri ) => throw new NotSupportedException();

            public void QuitApplication() => throw new NotSupportedException();
        }
    }
}
