/*
 * Service contract for AtividadeLancamentoLocalizacao built only on the base service; its query
 * returns one DTO, not a sequence.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAtividadeLancamentoLocalizacaoService
        : IBaseService<AtividadeLancamentoLocalizacao, string>
    {
        Task<AtividadeLancamentoLocalizacaoDTO> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento);

        Task DeleteByAtividadeLancamento(string idAtividadeLancamento);
    }
}
