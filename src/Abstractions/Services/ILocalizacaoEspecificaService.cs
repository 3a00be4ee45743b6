/*
 * Declares int-keyed LocalizacaoEspecifica CRUD, listing and API retrieval.
 */
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface ILocalizacaoEspecificaService : IBaseService<LocalizacaoEspecifica, int>, IGetAllBaseService<LocalizacaoEspecifica>, IApiServiceGet<LocalizacaoEspecifica>
    {
        /// <summary>
        /// The lookup by LocalizacaoSub id is overloaded for int and string ids, so a caller with
        /// either form can use the matching overload.
        /// </summary>
        Task<IEnumerable<LocalizacaoEspecifica>> GetFullByLocalizacaoSubAsync(int idLocalizacaoSub);
        Task<IEnumerable<LocalizacaoEspecifica>> GetFullByLocalizacaoSubAsync(string idLocalizacaoSub);
    }
}
