/*
 * Repository for activity-employee links keyed by string, adding a query that lists the links for
 * one activity together with each employee's name.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using FENLEVIA.App.Models.Data.DTO;

namespace FENLEVIA.App.Repositories
{
    public class RepositoryAtividadeFuncionario : Repository<AtividadeFuncionario, string>, IAtividadeFuncionarioRepository
    {
        public RepositoryAtividadeFuncionario(ISqlService sqlService) : base(sqlService)
        { }

        public Task<IEnumerable<AtividadeFuncionarioDTO>> GetAllByAtividadeAsync(int idAtividade)
        {
            // The INNER JOIN drops links whose IdFuncionario matches no employee, and the name
            // comes back as the Funcionario column of the DTO.
            return Task.FromResult<IEnumerable<AtividadeFuncionarioDTO>>(Connection.Query<AtividadeFuncionarioDTO>(
                $@"
                SELECT
                    af.*,
                    f.Nome AS Funcionario
                FROM atividade_funcionarios AS af
                INNER JOIN funcionarios AS f ON f.Id=af.IdFuncionario
                WHERE
                    af.IdAtividade = ?", idAtividade));
        }
    }
}
