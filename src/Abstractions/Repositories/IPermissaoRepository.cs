/*
 * Declares storage for Permissao records keyed by string, adding a boolean permission check.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IPermissaoRepository : IRepository<Permissao, string>
    {
        Task<bool> HasPermission(int idFuncionario, string permissao);
    }
}
