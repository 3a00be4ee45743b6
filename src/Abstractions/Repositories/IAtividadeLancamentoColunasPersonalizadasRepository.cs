/*
 * Declares storage for AtividadeLancamentoColunasPersonalizadas records keyed by string; its one
 * query needs both the string lancamento id and an int atividade id, and it returns DTOs.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IAtividadeLancamentoColunasPersonalizadasRepository : IRepository<AtividadeLancamentoColunasPersonalizadas, string>
    {
        Task<IEnumerable<AtividadeLancamentoColunasPersonalizadasDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento, int idAtividade);
    }
}
