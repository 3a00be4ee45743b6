/*
 * Service contract for AlvoAvaliacao that combines the base service, get-all and API-fetch
 * contracts, and adds an alvo filter.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAlvoAvaliacaoService
        : IBaseService<AlvoAvaliacao, int>,
        IGetAllBaseService<AlvoAvaliacao>,
        IApiServiceGet<AlvoAvaliacao>
    {
        /// <summary>
        /// Takes an int alvo id and returns stored entities, not DTOs.
        /// </summary>
        Task<IEnumerable<AlvoAvaliacao>> GetAllByIdAlvoAsync(int idAlvo);
    }
}
