/*
 * Reads the employees assigned to an activity group from the local SQLite store, returning DTOs
 * that carry each link row plus the employee's name as Funcionario. Both queries share one join
 * and differ only in the filtered column. Each runs synchronously and is wrapped in an already
 * completed task.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class AtividadeGrupoFuncionarioRepository : Repository<AtividadeGrupoFuncionario, string>, IAtividadeGrupoFuncionarioRepository
    {
        public AtividadeGrupoFuncionarioRepository(ISqlService sqlService) : base(sqlService)
        {
        }

        /// <summary>
        /// Filters on IdGrupoAtividade. The inner join drops link rows whose employee is absent
        /// from funcionarios, and no match gives an empty list.
        /// </summary>
        public Task<IEnumerable<AtividadeGrupoFuncionarioDTO>> GetAllByAtividadeGrupoAsync(string idAtividadeGrupo) =>
            Task.FromResult(Connection.Query<AtividadeGrupoFuncionarioDTO>(@"
                SELECT
                    agf.*,
                    f.Nome AS Funcionario
                FROM atividade_grupo_funcionarios AS agf
                INNER JOIN funcionarios AS f ON f.Id=agf.IdFuncionario
                WHERE
                    agf.IdGrupoAtividade = ?", idAtividadeGrupo) as IEnumerable<AtividadeGrupoFuncionarioDTO>);


        /// <summary>
        /// Uses the same projection keyed by IdFuncionario, so it lists every group link held by
        /// the given user id.
        /// </summary>
        public Task<IEnumerable<AtividadeGrupoFuncionarioDTO>> GetAllByIdFuncionarioAsync(int serviceAuthUserId) =>
         Task.FromResult(Connection.Query<AtividadeGrupoFuncionarioDTO>(@"
                SELECT
                    agf.*,
                    f.Nome AS Funcionario
                FROM atividade_grupo_funcionarios AS agf
                INNER JOIN funcionarios AS f ON f.Id=agf.IdFuncionario
                WHERE
                    agf.IdFuncionario = ?", serviceAuthUserId) as IEnumerable<AtividadeGrupoFuncionarioDTO>);
    }
}
