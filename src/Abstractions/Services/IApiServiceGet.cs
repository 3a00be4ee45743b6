/*
 * Generic contract for fetching a list of T from the API, with optional top and page values that
 * both default to null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IApiServiceGet<T>
    {
        Task<IEnumerable<T>> GetListFromApi(int? top = null, int? page = null);
    }
}
