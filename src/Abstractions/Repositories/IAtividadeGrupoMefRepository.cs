/*
 * Declares storage for AtividadeGrupoMef records keyed by string; its extra query takes a string
 * atividade grupo id and returns DTOs.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IAtividadeGrupoMefRepository : IRepository<AtividadeGrupoMef, string>
    {
        Task<IEnumerable<AtividadeGrupoMefDTO>> GetAllByAtividadeGrupoAsync(string idAtividadeGrupo);
    }
}
