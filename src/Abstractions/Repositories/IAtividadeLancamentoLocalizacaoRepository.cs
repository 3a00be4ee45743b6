/*
 * Declares storage for AtividadeLancamentoLocalizacao records keyed by string; unlike its sibling
 * repositories, its lancamento query returns a single DTO, not a sequence.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IAtividadeLancamentoLocalizacaoRepository : IRepository<AtividadeLancamentoLocalizacao, string>
    {
        Task<AtividadeLancamentoLocalizacaoDTO> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento);
    }
}
