/*
 * Repository for Status rows keyed by int, adding nothing to the generic base operations.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Repositories
{
    public class StatusRepository : Repository<Status, int>, IStatusRepository
    {
        public StatusRepository(ISqlService sqlService) : base(sqlService)
        { }
    }
}
