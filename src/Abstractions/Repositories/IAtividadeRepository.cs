/*
 * Declares storage for Atividade records keyed by int, adding a filter that takes an
 * Enums.AtividadePadrao value.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IAtividadeRepository : IRepository<Atividade, int>
    {
        Task<IEnumerable<Atividade>> GetAllByAtividadePadraoAsync(Enums.AtividadePadrao atividadePadrao);
    }
}
