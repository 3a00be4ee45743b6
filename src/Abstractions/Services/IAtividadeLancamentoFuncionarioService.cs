/*
 * Service contract for AtividadeLancamentoFuncionario built only on the base service, adding a DTO
 * query and a delete that both take a string lancamento id.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAtividadeLancamentoFuncionarioService
        : IBaseService<AtividadeLancamentoFuncionario, string>
    {
        Task<IEnumerable<AtividadeLancamentoFuncionarioDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento);

        Task DeleteByAtividadeLancamento(string idAtividadeLancamento);
    }
}
