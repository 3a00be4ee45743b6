/*
 * Declares string-keyed ColunasPersonalizadas CRUD, full listing and API retrieval, plus a query
 * filtered by an integer Atividade id.
 */
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IColunasPersonalizadasService : IBaseService<ColunasPersonalizadas, string>, IGetAllBaseService<ColunasPersonalizadas>, IApiServiceGet<ColunasPersonalizadas>
    {
        Task<IEnumerable<ColunasPersonalizadas>> GetAllByIdAtividadeAsync(int idAtividade);
    }
}
