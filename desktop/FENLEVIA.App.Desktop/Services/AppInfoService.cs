using FENLEVIA.App.Abstractions.Services;

namespace FENLEVIA.App.Desktop.Services
{
    /// <summary>
    /// The version and build of the app's assembly.
    /// </summary>
    public class AppInfoService : IAppInfoService
    {
        public string Build => typeof( App ).Assembly.GetName().Version.ToString();

        public string Version => typeof( App ).Assembly.GetName().Version.ToString( 3 );
    }
}
