/*
 * Declares storage for LocalizacaoEspecifica records keyed by int, with two overloads of one
 * query.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface ILocalizacaoEspecificaRepository : IRepository<LocalizacaoEspecifica, int>
    {
        Task<IEnumerable<LocalizacaoEspecifica>> GetFullByLocalizacaoSubAsync(int idLocalizacaoSub);
        /// <summary>
        /// Overloads the int version with a string id, so callers holding either type can query
        /// without converting first.
        /// </summary>
        Task<IEnumerable<LocalizacaoEspecifica>> GetFullByLocalizacaoSubAsync(string idLocalizacaoSub);
    }
}
