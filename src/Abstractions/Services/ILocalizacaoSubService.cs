/*
 * Declares int-keyed LocalizacaoSub CRUD, full listing and API retrieval, plus a lookup filtered
 * by a localizacao value given as a string.
 */
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface ILocalizacaoSubService : IBaseService<LocalizacaoSub, int>, IGetAllBaseService<LocalizacaoSub>, IApiServiceGet<LocalizacaoSub>
    {
        Task<IEnumerable<LocalizacaoSub>> GetFullByLocalizacaoAsync(string localizacao);
    }
}
