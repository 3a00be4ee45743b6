/*
 * Service contract for AtividadeGrupo that combines the base service, get-all and API-fetch
 * contracts, and adds a full DTO lookup by string id.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAtividadeGrupoService
        : IBaseService<AtividadeGrupo, string>,
        IGetAllBaseService<AtividadeGrupo>,
        IApiServiceGet<AtividadeGrupo>
    {
        Task<AtividadeGrupoDTO> GetFullByIdAsync(string id);
    }
}
