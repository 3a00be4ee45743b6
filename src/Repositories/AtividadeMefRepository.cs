/*
 * Lists the mefs configured for an activity, attaching each one's description to the link row as
 * Mef.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class AtividadeMefRepository : Repository<AtividadeMef, string>, IAtividadeMefRepository
    {

        public AtividadeMefRepository(ISqlService sqlService) : base(sqlService)
        {
        }

        /// <summary>
        /// Keyed by the integer activity id. The inner join drops links whose mefs row is missing,
        /// and an activity with none gives an empty list.
        /// </summary>
        public Task<IEnumerable<AtividadeMefDTO>> GetAllByAtividadeAsync(int idAtividade) =>
            Task.FromResult(Connection.Query<AtividadeMefDTO>(@"
                SELECT
                    am.*,
                    f.Descricao AS Mef
                FROM atividades_mefs AS am
                INNER JOIN mefs AS f ON f.Id=am.IdMef
                WHERE
                    am.IdAtividade = ?", idAtividade) as IEnumerable<AtividadeMefDTO>);
    }
}
