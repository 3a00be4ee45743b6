/*
 * Alvo service keyed by int; joins three base contracts, adds nothing.
 */
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAlvoService : IBaseService<Alvo, int>, IGetAllBaseService<Alvo>, IApiServiceGet<Alvo>
    {
    }
}
