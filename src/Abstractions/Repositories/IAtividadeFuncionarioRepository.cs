/*
 * Declares storage for AtividadeFuncionario records keyed by string; its extra query takes an int
 * atividade id and returns DTOs instead of stored entities.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using System.Threading.Tasks;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IAtividadeFuncionarioRepository : IRepository<AtividadeFuncionario, string>
    {
        Task<IEnumerable<AtividadeFuncionarioDTO>> GetAllByAtividadeAsync(int idAtividade);
    }
}
