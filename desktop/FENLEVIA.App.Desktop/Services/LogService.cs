/*
 * Appends timestamped lines to app.log in the data folder. It takes this service's detailed errors
 * and also CrashService's entries through the static Write.
 */
using System;
using System.IO;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Plugins;

namespace FENLEVIA.App.Desktop.Services
{
    /// <summary>
    /// Writes to app.log in the data folder, where the crash service writes too.
    /// </summary>
    public class LogService : ILogService
    {
        /// <summary>
        /// Static, so appends from any instance and from CrashService are serialized.
        /// </summary>
        private static readonly object _lock = new object();

        public void Log( Exception e, string crashCategory, string crashSubCategory, string userName, string userEmail, string empresa )
        {
            Write( $"{crashCategory} | {crashSubCategory} | {userName} <{userEmail}> | {empresa} | {e}" );
        }

        public static void Write( string line )
        {
            // Each line starts with the local time in round-trip ISO 8601 form.
            lock( _lock )
                File.AppendAllText( Path.Combine( PluginDataFolder.EnsureCreated(), "app.log" ), $"{DateTime.Now:o} {line}{Environment.NewLine}" );
        }
    }
}
