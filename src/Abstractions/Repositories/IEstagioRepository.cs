using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IEstagioRepository : IRepository<Estagio, int>
    {

        /// <summary>
        /// Obter uma lista de estagio através da chave de CicloProdutivo
        /// </summary>
        /// <param name="idCicloProdutivo"></param>
        /// <returns></returns>

        Task<IEnumerable<Estagio>> GetAllByCicloProdutivoAsync(int idCicloProdutivo);
    }
}
