/*
 * Holds the SQLite connection fetched once from the injected SQL service, so subclasses can run
 * their queries against it.
 */
using FENLEVIA.App.Abstractions.Services;
using SQLite;

namespace FENLEVIA.App.Repositories
{
    public abstract class BaseRepository
    {
        public BaseRepository(ISqlService sqlService)
        {
            Connection = sqlService.GetConnection();
        }

        protected SQLiteConnection Connection { get; }
    }
}
