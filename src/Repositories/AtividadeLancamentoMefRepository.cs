/*
 * Lists the mefs records of an activity entry together with each one's description, read through
 * the shared SQLite connection.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class AtividadeLancamentoMefRepository : Repository<AtividadeLancamentoMef, string>, IAtividadeLancamentoMefRepository
    {
        public AtividadeLancamentoMefRepository(ISqlService sqlService) : base(sqlService)
        {
        }

        /// <summary>
        /// The description is exposed as DescricaoMef. Links whose IdMef has no mefs row fall out
        /// of the inner join, and an unknown entry gives an empty list.
        /// </summary>
        public Task<IEnumerable<AtividadeLancamentoMefDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento) =>
            Task.FromResult(Connection.Query<AtividadeLancamentoMefDTO>(@"
                SELECT alm.*,
                m.Descricao AS DescricaoMef
                FROM atividade_lancamento_mefs alm
                INNER JOIN mefs AS m ON m.Id=alm.IdMef
                WHERE 
                    alm.IdAtividadeLancamento = ?", idAtividadeLancamento) as IEnumerable<AtividadeLancamentoMefDTO>);
    }
}
