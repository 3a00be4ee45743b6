/*
 * Repository for Alvo rows keyed by int, using only the generic base operations.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Repositories
{
    public class RepositoryAlvo : Repository<Alvo, int>, IRepositoryAlvo
    {
        public RepositoryAlvo(ISqlService sqlService) : base(sqlService)
        { }
    }
}
