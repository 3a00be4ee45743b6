/*
 * Declares int-keyed Planejamento CRUD, listing and API retrieval, plus three DTO reads: all,
 * dated today, and dated before today.
 */
using FENLEVIA.App.Annotations;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IPlanejamentoService : IBaseService<Planejamento, int>, IGetAllBaseService<Planejamento>, IApiServiceGet<Planejamento>
    {
        Task<IEnumerable<PlanejamentoDTO>> GetAllFullAsync();
        Task<IEnumerable<PlanejamentoDTO>> GetAllFullDateTodayAsync();
        Task<IEnumerable<PlanejamentoDTO>> GetAllFullDateBeforeTodayAsync();
    }
}
