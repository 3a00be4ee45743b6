/*
 * Declares int-keyed Funcionario CRUD and API retrieval, plus an email-and-password Authenticate
 * call and a per-employee check against a permission string.
 */
using FENLEVIA.App.Models.Data;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IFuncionarioService : IBaseService<Funcionario, int>, IGetAllBaseService<Funcionario>, IApiServiceGet<Funcionario>
    {
        Task<Funcionario> Authenticate(string email, string senha);
        Task<bool> HasPermission(int idFuncionario, string permissao);
    }
}
