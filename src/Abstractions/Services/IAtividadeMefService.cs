/*
 * Declares AtividadeMef access: string-keyed CRUD, a full list, API retrieval through
 * IApiServiceGet, and DTOs filtered by an integer Atividade id.
 */
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAtividadeMefService : IBaseService<AtividadeMef, string>, IGetAllBaseService<AtividadeMef>, IApiServiceGet<AtividadeMef>
    {
        Task<IEnumerable<AtividadeMefDTO>> GetAllByAtividadeAsync(int idAtividade);
    }
}
