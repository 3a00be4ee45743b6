/*
 * Declares storage for ColunasPersonalizadas records keyed by string, with a query that takes an
 * int atividade id.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IColunasPersonalizadasRepository : IRepository<ColunasPersonalizadas, string>
    {
        Task<IEnumerable<ColunasPersonalizadas>> GetAllByIdAtividadeAsync(int idAtividade);
    }
}
