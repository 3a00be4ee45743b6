/*
 * Reads planejamentos that have no matching row in atividade_lancamentos, each joined to its
 * activity's description, in three variants: all of them, those dated today, and those dated
 * before today. Each query runs synchronously through the shared Connection and is handed back as
 * an already completed task, with results ordered by date then id.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class PlanejamentoRepository : Repository<Planejamento, int>, IPlanejamentoRepository
    {
        public PlanejamentoRepository(ISqlService sqlService) : base(sqlService)
        { }

        /// <summary>
        /// The LEFT JOIN with al.Id IS NULL keeps only plans with no launch entry, and the INNER
        /// JOIN drops plans whose IdAtividade matches no activity.
        /// </summary>
        public Task<IEnumerable<PlanejamentoDTO>> GetAllFullAsync()
        {
            return Task.FromResult<IEnumerable<PlanejamentoDTO>>(Connection.Query<PlanejamentoDTO>(
                @"
                SELECT
                    p.*,
                    at.Descricao AS Atividade
                FROM planejamentos AS p
                INNER JOIN atividades AS at ON at.Id=p.IdAtividade
                LEFT JOIN atividade_lancamentos AS al ON al.IdPlanejamento=p.Id
                WHERE al.Id IS NULL ORDER BY p.Data, p.Id"));
        }

        /// <summary>
        /// DateTime.Now.Date is midnight of the local current day, so equality only matches stored
        /// dates exactly at that instant, not later times on the same day.
        /// </summary>
        public Task<IEnumerable<PlanejamentoDTO>> GetAllFullDateTodayAsync()
        {
            return Task.FromResult<IEnumerable<PlanejamentoDTO>>(Connection.Query<PlanejamentoDTO>(
                @"
                SELECT
                    p.*,
                    at.Descricao AS Atividade
                FROM planejamentos AS p
                INNER JOIN atividades AS at ON at.Id=p.IdAtividade
                LEFT JOIN atividade_lancamentos AS al ON al.IdPlanejamento=p.Id
                WHERE al.Id IS NULL AND p.Data = ?  ORDER BY p.Data, p.Id", DateTime.Now.Date));
        }

        public Task<IEnumerable<PlanejamentoDTO>> GetAllFullDateBeforeTodayAsync()
        {
            return Task.FromResult<IEnumerable<PlanejamentoDTO>>(Connection.Query<PlanejamentoDTO>(
                @"
                SELECT
                    p.*,
                    at.Descricao AS Atividade
                FROM planejamentos AS p
                INNER JOIN atividades AS at ON at.Id=p.IdAtividade
                LEFT JOIN atividade_lancamentos AS al ON al.IdPlanejamento=p.Id
                WHERE al.Id IS NULL AND p.Data < ?  ORDER BY p.Data, p.Id", DateTime.Now.Date));
        }
    }
}
