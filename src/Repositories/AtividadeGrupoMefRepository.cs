/*
 * Loads the mefs rows linked to an activity group from SQLite, each result carrying the joined
 * description under the Mef alias.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class AtividadeGrupoMefRepository : Repository<AtividadeGrupoMef, string>, IAtividadeGrupoMefRepository
    {

        public AtividadeGrupoMefRepository(ISqlService sqlService) : base(sqlService)
        {
        }

        /// <summary>
        /// Runs synchronously and returns a completed task. Link rows without a matching mefs row
        /// are dropped by the inner join.
        /// </summary>
        public Task<IEnumerable<AtividadeGrupoMefDTO>> GetAllByAtividadeGrupoAsync(string idAtividadeGrupo) =>
            Task.FromResult(Connection.Query<AtividadeGrupoMefDTO>(@"
                SELECT
                    agm.*,
                    f.Descricao AS Mef
                FROM atividades_grupo_mefs AS agm
                INNER JOIN mefs AS f ON f.Id=agm.IdMef
                WHERE
                    agm.IdGrupoAtividade = ?", idAtividadeGrupo) as IEnumerable<AtividadeGrupoMefDTO>);
    }
}
