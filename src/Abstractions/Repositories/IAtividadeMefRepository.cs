/*
 * Declares storage for AtividadeMef records keyed by string; its extra query takes an int
 * atividade id and returns DTOs.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IAtividadeMefRepository : IRepository<AtividadeMef, string>
    {
        Task<IEnumerable<AtividadeMefDTO>> GetAllByAtividadeAsync(int idAtividade);
    }
}
