/*
 * Empresa service keyed by int; joins three base contracts, adds nothing.
 */
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IEmpresaService : IBaseService<Empresa, int>, IGetAllBaseService<Empresa>, IApiServiceGet<Empresa>
    {
    }
}
