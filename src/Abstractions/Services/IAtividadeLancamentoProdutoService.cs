/*
 * Has the same shape as the Mef service but for AtividadeLancamentoProduto: base CRUD by string
 * id, plus DTO retrieval and deletion for one AtividadeLancamento id.
 */
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAtividadeLancamentoProdutoService : IBaseService<Models.Data.AtividadeLancamentoProduto, string>
    {
        Task<IEnumerable<AtividadeLancamentoProdutoDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento);
        Task DeleteByAtividadeLancamento(string idAtividadeLancamento);
    }
}
