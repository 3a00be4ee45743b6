/*
 * Declares storage for AlvoAvaliacao records keyed by int, adding one asynchronous lookup that
 * takes an int alvo id.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IAlvoAvaliacaoRepository : IRepository<AlvoAvaliacao, int>
    {
        Task<IEnumerable<AlvoAvaliacao>> GetAllByAlvoAsync(int idAlvo);
    }
}
