// Stand-in for the package Microsoft.AppCenter.Analytics (namespace Microsoft.AppCenter.Analytics).
// It is not the real package: it holds only what the app calls, and writes each event as one line
// of app.log in the app's data folder (the log file the app's platform log writes to).

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using FENLEVIA.App.Plugins;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public const string LogFileName = "app.log";

        private static readonly object _lock = new object();

        /// <summary>
        /// Appends "&lt;ISO 8601 UTC time&gt; Analytics &lt;name&gt;" to app.log, followed by the
        /// properties as " key=value" when there are any. An event without a name is ignored, and a
        /// failure to write is swallowed, as analytics must never break the app.
        /// </summary>
        public static void TrackEvent( string name, IDictionary<string, string> properties = null )
        {
            if ( string.IsNullOrWhiteSpace( name ) )
                return;

            var line = new StringBuilder();
            line.Append( DateTime.UtcNow.ToString( "o", CultureInfo.InvariantCulture ) );
            line.Append( " Analytics " );
            line.Append( name );
            if ( properties != null )
            {
                foreach ( var property in properties.OrderBy( p => p.Key, StringComparer.Ordinal ) )
                {
                    line.Append( ' ' ).Append( property.Key ).Append( '=' ).Append( property.Value );
                }
            }
            line.Append( Environment.NewLine );

            try
            {
                var path = Path.Combine( PluginDataFolder.EnsureCreated(), LogFileName );
                var bytes = new UTF8Encoding( false ).GetBytes( line.ToString() );

                lock ( _lock )
                {
                    // Shared, so that the app's own log may have the file open at the same time.
                    using ( var stream = new FileStream( path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete ) )
                    {
                        stream.Write( bytes, 0, bytes.Length );
                    }
                }
            }
            catch ( IOException ex )
            {
                System.Diagnostics.Debug.WriteLine( $"Analytics: could not write {name}: {ex.Message}" );
            }
            catch ( UnauthorizedAccessException ex )
            {
                System.Diagnostics.Debug.WriteLine( $"Analytics: could not write {name}: {ex.Message}" );
            }
        }
    }
}
