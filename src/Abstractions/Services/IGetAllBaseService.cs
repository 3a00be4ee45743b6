/*
 * Minimal contract that returns a full asynchronous list of T.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IGetAllBaseService<T>
    {
        Task<IEnumerable<T>> GetAllAsync();
    }
}
