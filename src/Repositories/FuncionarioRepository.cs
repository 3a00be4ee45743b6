/*
 * Finds employee records for login by e-mail and password, and passes permission checks to the
 * injected permission repository; both methods do their work before returning an already completed
 * task.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class FuncionarioRepository : Repository<Funcionario, int>, IFuncionarioRepository
    {
        private readonly IPermissaoRepository _permissaoRepository;
        public FuncionarioRepository(ISqlService sqlService,
                                    IPermissaoRepository permissaoRepository)
            : base(sqlService)
        {
            _permissaoRepository = permissaoRepository;
        }

        /// <summary>
        /// The e-mail comparison ignores case because both the column and the argument are
        /// lowercased, while the password must match exactly; with no match the task holds null,
        /// and a null email throws before any query runs.
        /// </summary>
        public Task<Funcionario> Authenticate(string email, string senha)
        {
            return Task.FromResult(Connection.Query<Funcionario>(
                @"SELECT f.*
                    FROM funcionarios f
                WHERE 
                    LOWER(f.Email) = ?
                    AND f.Senha = ?", email.ToLower(), senha).FirstOrDefault());
        }

        public Task<bool> HasPermission(int idFuncionario, string permissao)
        {
            return _permissaoRepository.HasPermission(idFuncionario, permissao);
        }
    }
}
