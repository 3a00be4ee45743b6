/*
 * Answers whether an employee holds a named permission in the permissoes table.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class PermissaoRepository : Repository<Permissao, string>, IPermissaoRepository
    {
        public PermissaoRepository(ISqlService sqlService)
            : base(sqlService)
        {
        }

        /// <summary>
        /// A permission counts only when a row matches the employee, the reference and Valor = 1;
        /// the scalar is the matching Referencia, so a null or empty result means false.
        /// </summary>
        public Task<bool> HasPermission(int idFuncionario, string permissao)
        {
            var resultDto = Connection.ExecuteScalar<string>(
                    @"SELECT DISTINCT p.Referencia
                    FROM permissoes p
                WHERE 
                    p.IdFuncionario = ?
                    AND p.Referencia = ?
                    AND p.Valor = 1", idFuncionario, permissao);

            return Task.FromResult<bool>(!string.IsNullOrEmpty(resultDto));
        }
    }
}
