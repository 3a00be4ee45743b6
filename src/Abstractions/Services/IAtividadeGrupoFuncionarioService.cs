using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAtividadeGrupoFuncionarioService
        : IBaseService<AtividadeGrupoFuncionario, string>,
        IGetAllBaseService<AtividadeGrupoFuncionario>,
        IApiServiceGet<AtividadeGrupoFuncionario>
    {
        /// <summary>
        /// Declared with new, so it hides the base version.
        /// </summary>
        new Task<IEnumerable<AtividadeGrupoFuncionario>> GetAllAsync();
        Task<IEnumerable<AtividadeGrupoFuncionarioDTO>> GetAllByAtividadeGrupoAsync(string idAtividadeGrupo);
        /// <summary>
        /// Hides the IApiServiceGet version with the same signature.
        /// </summary>
        new Task<IEnumerable<AtividadeGrupoFuncionario>> GetListFromApi(int? top = null, int? page = null);

        /// <summary>
        /// Obtem todos os ocorrencias de atividade grupo funcionario de acordo com id do funcioário informado.
        /// </summary>
        /// <param name="serviceAuthUserId"></param>
        /// <returns></returns>
        Task<IEnumerable<AtividadeGrupoFuncionarioDTO>> GetAllByIdFuncionarioAsync(int serviceAuthUserId);
    }
}
