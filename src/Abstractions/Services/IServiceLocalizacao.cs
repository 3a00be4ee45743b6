/*
 * Localizacao service keyed by string; it joins three base contracts and adds nothing.
 */
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IServiceLocalizacao : IBaseService<Localizacao, string>, IGetAllBaseService<Localizacao>, IApiServiceGet<Localizacao>
    {
    }
}
