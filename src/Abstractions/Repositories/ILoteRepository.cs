/*
 * Declares storage for Lote records keyed by int, with DTO-returning queries, paging and a lookup
 * by lote number.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface ILoteRepository : IRepository<Lote, int>
    {
         Task<IEnumerable<LoteDTO>> GetFullAllAsync();
         /// <summary>
         /// Overloads the parameterless form, adding an int empresa filter.
         /// </summary>
         Task<IEnumerable<LoteDTO>> GetFullAllAsync(int idEmpresa);
 
        Task<IEnumerable<LoteDTO>> GetFullByLocalizacaoAsync(bool somentePermiteAtividade, bool plantio, string localizacao, string localizacaoSub, string localizacaoEspecifica);

        /// <summary>
        /// Same as the previous overload plus a nullable empresa id, so callers may pass null.
        /// </summary>
        Task<IEnumerable<LoteDTO>> GetFullByLocalizacaoAsync(bool somentePermiteAtividade, bool plantio, string localizacao, string localizacaoSub, string localizacaoEspecifica, int? idEmpresa);

        Task<LoteDTO> GetFullByIdAsync(int id);

        /// <summary>
        /// top and lastId are both ints, matching this entity's int key.
        /// </summary>
        Task<IEnumerable<LoteDTO>> GetPagedAsync(int top, int lastId);

        /// <summary>
        /// Returns a concrete List rather than IEnumerable, unlike the other queries here.
        /// </summary>
        Task<List<LoteDTO>> GetFullByNLoteAsync(string nLote);
    }
}
