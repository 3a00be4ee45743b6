/*
 * Reads stages, keyed by int, and lists the ones that belong to a production cycle.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class EstagioRepository : Repository<Estagio, int>, IEstagioRepository
    {
        public EstagioRepository(ISqlService sqlService) : base(sqlService)
        {
        }

        /// <summary>
        /// Filters estagios on IdCicloProdutivo without joins. The query runs synchronously, and an
        /// unknown cycle yields an empty list.
        /// </summary>
        public Task<IEnumerable<Estagio>> GetAllByCicloProdutivoAsync(int idCicloProdutivo) =>
           Task.FromResult(Connection.Query<Estagio>(@"
                SELECT e.*
                FROM estagios e
                WHERE 
                    e.IdCicloProdutivo = ?", idCicloProdutivo) as IEnumerable<Estagio>);
    }
}
