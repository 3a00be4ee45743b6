/*
 * Exposes companies, keyed by int, through the generic repository base and defines no queries of
 * its own.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Repositories
{
    public class EmpresaRepository : Repository<Empresa, int>, IEmpresaRepository
    {
        public EmpresaRepository(ISqlService sqlService) : base(sqlService)
        {
        }
    }
}
