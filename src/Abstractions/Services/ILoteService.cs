/*
 * Declares int-keyed Lote CRUD, listing and API retrieval, plus DTO reads by id, by lot number, in
 * full, by location and in pages. GetFullAllAsync and GetFullByLocalizacaoAsync each have a second
 * overload that adds a leading idEmpresa argument.
 */
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface ILoteService : IBaseService<Lote, int>, IGetAllBaseService<Lote>, IApiServiceGet<Lote>
    {
        Task<LoteDTO> GetFullByIdAsync(int id);
        Task<IEnumerable<LoteDTO>> GetFullByNLoteAsync(string nLote);
        Task<IEnumerable<LoteDTO>> GetFullAllAsync();
        Task<IEnumerable<LoteDTO>> GetFullAllAsync(int idEmpresa);
        Task<IEnumerable<LoteDTO>> GetFullByLocalizacaoAsync(bool somentePermiteAtividade, bool plantio, string localizacao, string localizacaoSub, string localizacaoEspecifica);
        Task<IEnumerable<LoteDTO>> GetFullByLocalizacaoAsync(int idEmpresa, bool somentePermiteAtividade, bool plantio, string localizacao, string localizacaoSub, string localizacaoEspecifica);
        Task<IEnumerable<LoteDTO>> GetPagedAsync(int top, int lastId = 0);
        /// <summary>
        /// Returns the entity rather than a DTO, and takes the company id as its second argument.
        /// </summary>
        Task<Lote> GetFullByIdAsyncFromAPI(int idLote, int empresa);
    }
}
