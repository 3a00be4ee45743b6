using System.Threading;
using FENLEVIA.App.Plugins;
using Unity;
using Xamarin.Forms;

namespace FENLEVIA.App.Desktop
{
    /// <summary>
    /// Starts the app as a phone does: the platform, the container, the app, its start, and then
    /// the page that it shows. Everything the user would see is printed.
    /// </summary>
    public static class Program
    {
        public static int Main( string[] args )
        {
            Start();

            // What the first page starts on its own (a redirect, a toast) is given a moment to show.
            Thread.Sleep( 1000 );
            return 0;
        }

        public static App Start()
        {
            FormsPlatform.Init();
            var container = CompositionRoot.Create();
            var app = container.Resolve<App>();

            FormsPlatform.Attach( app );
            app.SendStart();
            FormsPlatform.Refresh();

            return app;
        }
    }
}
