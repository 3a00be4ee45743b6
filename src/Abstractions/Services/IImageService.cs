/*
 * Declares string-keyed MPImage CRUD, plus lookup and deletion of images grouped by an idVinculo
 * string.
 */
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IImageService : IBaseService<MPImage, string>
    {
        Task<IEnumerable<MPImage>> GetByIdVinculoAsync(string idVinculo);
        Task DeleteByIdVinculoAsync(string idVinculo);
    }
}
