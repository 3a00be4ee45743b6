/*
 * Declares storage for Funcionario records keyed by int, adding credential lookup and a permission
 * check that returns a bool.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IFuncionarioRepository : IRepository<Funcionario, int>
    {
        Task<Funcionario> Authenticate(string email, string senha);
        /// <summary>
        /// Has the same signature as IPermissaoRepository.HasPermission.
        /// </summary>
        Task<bool> HasPermission(int idFuncionario, string permissao);
    }
}
