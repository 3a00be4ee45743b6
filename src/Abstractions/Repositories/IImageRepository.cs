/*
 * Declares storage for MPImage records keyed by string, with a query that takes a string vinculo
 * id.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IImageRepository : IRepository<MPImage, string>
    {
        Task<IEnumerable<MPImage>> GetByIdVinculoAsync(string idVinculo);
    }
}
