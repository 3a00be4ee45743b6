/*
 * Repository of Alvo, keyed by int ids; adds no members.
 */
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IRepositoryAlvo : IRepository<Alvo, int>
    {
    }
}
