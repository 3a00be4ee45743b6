/*
 * Lists the employees attached to one activity entry. Each row carries the link record plus the
 * employee's name as NomeFuncionario.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class AtividadeLancamentoFuncionarioRepository : Repository<AtividadeLancamentoFuncionario, string>, IAtividadeLancamentoFuncionarioRepository
    {
        public AtividadeLancamentoFuncionarioRepository(ISqlService sqlService) : base(sqlService)
        {
        }

        /// <summary>
        /// The inner join on funcionarios skips links whose employee row is missing. An unknown
        /// entry id yields an empty list rather than null, and the query finishes before the task
        /// is returned.
        /// </summary>
        public Task<IEnumerable<AtividadeLancamentoFuncionarioDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento) =>
            Task.FromResult(Connection.Query<AtividadeLancamentoFuncionarioDTO>(@"SELECT alf.*,
                f.Nome AS NomeFuncionario
                FROM atividade_lancamento_funcionarios alf
                INNER JOIN funcionarios AS f ON f.Id=alf.IdFuncionario
                WHERE 
                    alf.IdAtividadeLancamento = ?", idAtividadeLancamento) as IEnumerable<AtividadeLancamentoFuncionarioDTO>);
    }
}
