/*
 * Repository of AtividadeGrupo, keyed by string ids; adds no members.
 */
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IAtividadeGrupoRepository : IRepository<AtividadeGrupo, string>
    {
    }
}
