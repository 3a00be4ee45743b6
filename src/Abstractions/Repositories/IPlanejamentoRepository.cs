/*
 * Declares storage for Planejamento records keyed by int, with three queries that take no
 * arguments and return DTOs.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IPlanejamentoRepository : IRepository<Planejamento, int>
    {
        Task<IEnumerable<PlanejamentoDTO>> GetAllFullAsync();

        /// <summary>
        /// These two queries take no date argument, so the day they compare against is decided by
        /// the implementation.
        /// </summary>
        Task<IEnumerable<PlanejamentoDTO>> GetAllFullDateTodayAsync();

        Task<IEnumerable<PlanejamentoDTO>> GetAllFullDateBeforeTodayAsync();
    }
}
