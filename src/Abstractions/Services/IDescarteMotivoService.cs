/*
 * DescarteMotivo service keyed by int; joins three base contracts, adds nothing.
 */
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IDescarteMotivoService : IBaseService<DescarteMotivo, int>, IGetAllBaseService<DescarteMotivo>, IApiServiceGet<DescarteMotivo>
    {
    }
}
