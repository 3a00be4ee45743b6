using System.IO;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Plugins;
using SQLite;

namespace FENLEVIA.App.Desktop.Services
{
    /// <summary>
    /// One SQLite connection, shared by every repository, on the database file of the data folder.
    /// </summary>
    public class SqlService : ISqlService
    {
        public const string DatabaseFileName = "fenlevia.db3";

        private SQLiteConnection _connection;

        public SQLiteConnection GetConnection()
        {
            return _connection ?? ( _connection = new SQLiteConnection( Path.Combine( PluginDataFolder.EnsureCreated(), DatabaseFileName ),
                                                                        SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex ) );
        }
    }
}
