/*
 * Repository of Localizacao, keyed by string ids; adds no members.
 */
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface ILocalizacaoRepository : IRepository<Localizacao, string>
    {
    }
}
