/*
 * Declares int-keyed Estagio CRUD, full listing and API retrieval, plus stages filtered by a
 * CicloProdutivo id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Estagio = FENLEVIA.App.Models.Data.Estagio;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IEstagioService : IBaseService<Estagio, int>, IGetAllBaseService<Estagio>, IApiServiceGet<Estagio>
    {
        Task<IEnumerable<Estagio>> GetAllByCicloProdutivoAsync(int idCicloProdutivo);
    }
}
