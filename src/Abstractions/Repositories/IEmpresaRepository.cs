/*
 * Repository of Empresa, keyed by int ids; adds no members.
 */
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IEmpresaRepository : IRepository<Empresa, int>
    {
    }
}
