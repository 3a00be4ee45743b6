/*
 * Declares storage for LocalizacaoSub records keyed by int; its query filters by a localizacao
 * given as a string.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface ILocalizacaoSubRepository : IRepository<LocalizacaoSub, int>
    {
        Task<IEnumerable<LocalizacaoSub>> GetFullByLocalizacaoAsync(string localizacao);
    }
}
