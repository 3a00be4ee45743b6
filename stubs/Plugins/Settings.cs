// Stand-in for the package Xam.Plugins.Settings (namespaces Plugin.Settings and
// Plugin.Settings.Abstractions). It is not the real package: it holds only what the app calls, and
// keeps the values in the JSON file settings.json in the app's data folder.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FENLEVIA.App.Plugins;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// A key/value store for the app's settings. A key that is missing, or whose value cannot be read
    /// as the requested type, gives the default value. The fileName parameter is accepted and ignored:
    /// all values live in one store.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault( string key, string defaultValue, string fileName = null );

        bool GetValueOrDefault( string key, bool defaultValue, string fileName = null );

        int GetValueOrDefault( string key, int defaultValue, string fileName = null );

        DateTime GetValueOrDefault( string key, DateTime defaultValue, string fileName = null );

        /// <summary>
        /// Stores the value; a null value removes the key.
        /// </summary>
        bool AddOrUpdateValue( string key, string value, string fileName = null );

        bool AddOrUpdateValue( string key, bool value, string fileName = null );

        bool AddOrUpdateValue( string key, int value, string fileName = null );

        /// <summary>
        /// Stores the value as an ISO 8601 round-trip ("o") string, so that it reads back exactly,
        /// Kind included.
        /// </summary>
        bool AddOrUpdateValue( string key, DateTime value, string fileName = null );

        void Remove( string key, string fileName = null );
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new JsonFileSettings();
    }

    /// <summary>
    /// Keeps every value as its invariant text in settings.json of the data folder, and loads the
    /// file again when the data folder has changed.
    /// </summary>
    internal sealed class JsonFileSettings : ISettings
    {
        private readonly object _lock = new object();
        private Dictionary<string, string> _values;
        private string _loadedPath;

        public string GetValueOrDefault( string key, string defaultValue, string fileName = null )
        {
            return Read( key ) ?? defaultValue;
        }

        public bool GetValueOrDefault( string key, bool defaultValue, string fileName = null )
        {
            return bool.TryParse( Read( key ), out var value ) ? value : defaultValue;
        }

        public int GetValueOrDefault( string key, int defaultValue, string fileName = null )
        {
            return int.TryParse( Read( key ), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value ) ? value : defaultValue;
        }

        public DateTime GetValueOrDefault( string key, DateTime defaultValue, string fileName = null )
        {
            return DateTime.TryParse( Read( key ), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value ) ? value : defaultValue;
        }

        public bool AddOrUpdateValue( string key, string value, string fileName = null )
        {
            Write( key, value );
            return true;
        }

        public bool AddOrUpdateValue( string key, bool value, string fileName = null )
        {
            Write( key, value.ToString() );
            return true;
        }

        public bool AddOrUpdateValue( string key, int value, string fileName = null )
        {
            Write( key, value.ToString( CultureInfo.InvariantCulture ) );
            return true;
        }

        public bool AddOrUpdateValue( string key, DateTime value, string fileName = null )
        {
            Write( key, value.ToString( "o", CultureInfo.InvariantCulture ) );
            return true;
        }

        public void Remove( string key, string fileName = null )
        {
            Write( key, null );
        }

        private string Read( string key )
        {
            lock( _lock )
            {
                Load();
                return _values.TryGetValue( key, out var value ) ? value : null;
            }
        }

        // A null value removes the key, as the real plugin does.
        private void Write( string key, string value )
        {
            lock( _lock )
            {
                Load();
                if( value == null )
                    _values.Remove( key );
                else
                    _values[ key ] = value;

                File.WriteAllText( _loadedPath, JsonConvert.SerializeObject( _values, Formatting.Indented ) );
            }
        }

        private void Load()
        {
            var path = Path.Combine( PluginDataFolder.EnsureCreated(), "settings.json" );
            if( path == _loadedPath )
                return;

            _values = File.Exists( path )
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>( File.ReadAllText( path ) )
                : new Dictionary<string, string>();
            _loadedPath = path;
        }
    }
}
