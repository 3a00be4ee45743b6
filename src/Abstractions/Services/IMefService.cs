/*
 * Mef service keyed by int; joins three base contracts, adds nothing.
 */
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IMefService : IBaseService<Mef, int>, IGetAllBaseService<Mef>, IApiServiceGet<Mef>
    {
    }
}
