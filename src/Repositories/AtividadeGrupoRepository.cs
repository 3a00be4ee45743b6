/*
 * Exposes activity groups, keyed by string id, through the generic repository base and adds no
 * queries of its own.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Repositories
{
    public class AtividadeGrupoRepository : Repository<AtividadeGrupo, string>, IAtividadeGrupoRepository
    {
        public AtividadeGrupoRepository(ISqlService sqlService) : base(sqlService)
        {
        }
    }
}
