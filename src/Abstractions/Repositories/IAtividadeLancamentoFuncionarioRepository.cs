/*
 * Declares storage for AtividadeLancamentoFuncionario records keyed by string; its query takes a
 * string lancamento id and returns a sequence of DTOs.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IAtividadeLancamentoFuncionarioRepository : IRepository<AtividadeLancamentoFuncionario, string>
    {
        Task<IEnumerable<AtividadeLancamentoFuncionarioDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento);
    }
}
