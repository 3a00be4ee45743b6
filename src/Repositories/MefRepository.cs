/*
 * Gives the Mef entity, keyed by int, only the shared operations of the generic base repository.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Repositories
{
    public class MefRepository : Repository<Mef, int>, IMefRepository
    {

        public MefRepository(ISqlService sqlService)
            : base(sqlService)
        {
        }
    }
}
