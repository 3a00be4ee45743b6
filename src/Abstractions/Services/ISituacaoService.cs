/*
 * Situacao service keyed by int; joins three base contracts, adds nothing.
 */
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface ISituacaoService : IBaseService<Situacao, int>, IGetAllBaseService<Situacao>, IApiServiceGet<Situacao>
    {
    }
}
