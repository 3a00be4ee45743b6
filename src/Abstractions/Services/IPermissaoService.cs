/*
 * Permissao service keyed by string; joins three base contracts, adds nothing.
 */
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IPermissaoService : IBaseService<Permissao, string>, IGetAllBaseService<Permissao>, IApiServiceGet<Permissao>
    {
    }
}
