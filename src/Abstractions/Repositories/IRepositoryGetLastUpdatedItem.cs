/*
 * Declares a single member that returns a DateTime.
 */
using System;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IRepositoryGetLastUpdatedItem
    {
        Task<DateTime> GetLastUpdatedItem();
    }
}
