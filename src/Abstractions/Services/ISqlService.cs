/*
 * Hands out a synchronous SQLiteConnection for local database access.
 */
using SQLite;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface ISqlService
    {
        SQLiteConnection GetConnection();
    }
}
