/*
 * Declares storage for AtividadeGrupoFuncionario records keyed by string, with two queries that
 * both return DTOs instead of stored entities.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{
    public interface IAtividadeGrupoFuncionarioRepository : IRepository<AtividadeGrupoFuncionario, string>
    {
        Task<IEnumerable<AtividadeGrupoFuncionarioDTO>> GetAllByAtividadeGrupoAsync(string idAtividadeGrupo);

        /// <summary>
        /// Filters by an int employee id, while the grupo lookup above takes a string id, so the
        /// two keys have different types.
        /// </summary>
        Task<IEnumerable<AtividadeGrupoFuncionarioDTO>> GetAllByIdFuncionarioAsync(int serviceAuthUserId);
    }
}
