/*
 * Declares storage for AtividadeLancamentoProduto records keyed by string; its one query takes a
 * string lancamento id and returns a sequence of DTOs.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IAtividadeLancamentoProdutoRepository : IRepository<AtividadeLancamentoProduto, string>
    {
        Task<IEnumerable<AtividadeLancamentoProdutoDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento);
    }
}
