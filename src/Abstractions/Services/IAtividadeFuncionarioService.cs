/*
 * Service contract for AtividadeFuncionario that combines the base service, get-all and API-fetch
 * contracts.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAtividadeFuncionarioService
        : IBaseService<AtividadeFuncionario, string>,
        IGetAllBaseService<AtividadeFuncionario>,
        IApiServiceGet<AtividadeFuncionario>
    {
        /// <summary>
        /// The new modifier redeclares a GetAllAsync inherited from a base interface.
        /// </summary>
        new Task<IEnumerable<AtividadeFuncionario>> GetAllAsync();
        Task<IEnumerable<AtividadeFuncionarioDTO>> GetAllByAtividadeAsync(int idAtividade);
        /// <summary>
        /// Has the same signature and defaults as
        /// IApiServiceGet&lt;AtividadeFuncionario&gt;.GetListFromApi, so one public method in an
        /// implementing class satisfies both.
        /// </summary>
        new Task<IEnumerable<AtividadeFuncionario>> GetListFromApi(int? top = null, int? page = null);
    }
}
