/*
 * Service contract for AtividadeGrupoMef that combines the base service, get-all and API-fetch
 * contracts, and adds a DTO query that takes a string atividade grupo id.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAtividadeGrupoMefService
        : IBaseService<AtividadeGrupoMef, string>,
        IGetAllBaseService<AtividadeGrupoMef>,
        IApiServiceGet<AtividadeGrupoMef>
    {
        Task<IEnumerable<AtividadeGrupoMefDTO>> GetAllByAtividadeGrupoAsync(string idAtividadeGrupo);
    }
}
