/*
 * Status service keyed by int; joins three base contracts, adds nothing.
 */
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IStatusService : IBaseService<Status, int>, IGetAllBaseService<Status>, IApiServiceGet<Status>
    {
    }
}
