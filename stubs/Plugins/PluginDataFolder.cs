// Shared helper of the plugin stand-ins (not a package): the folder where the stand-ins keep their
// files (settings.json, the placeholder photos and app.log).

using System;
using System.IO;

namespace FENLEVIA.App.Plugins
{
    /// <summary>
    /// The app's data folder. The environment variable FENLEVIA_APP_DATA names it when it is set and
    /// not empty; otherwise it is "FENLEVIA.App" under the user's local application data folder.
    /// The variable is read at each call, so a change takes effect at once.
    /// </summary>
    public static class PluginDataFolder
    {
        public const string EnvironmentVariable = "FENLEVIA_APP_DATA";

        public const string AppFolderName = "FENLEVIA.App";

        /// <summary>
        /// The full path of the data folder; the folder is not created.
        /// </summary>
        public static string GetPath()
        {
            var configured = Environment.GetEnvironmentVariable( EnvironmentVariable );
            if ( !string.IsNullOrEmpty( configured ) )
            {
                return Path.GetFullPath( configured );
            }

            var localData = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData );
            return Path.GetFullPath( Path.Combine( localData, AppFolderName ) );
        }

        /// <summary>
        /// The full path of the data folder, created when it does not exist yet.
        /// </summary>
        public static string EnsureCreated()
        {
            var path = GetPath();
            Directory.CreateDirectory( path );
            return path;
        }
    }
}
