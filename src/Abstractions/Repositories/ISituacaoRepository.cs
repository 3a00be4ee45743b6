/*
 * Repository of Situacao, keyed by int ids; adds no members.
 */
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface ISituacaoRepository : IRepository<Situacao, int>
    {
    }
}
