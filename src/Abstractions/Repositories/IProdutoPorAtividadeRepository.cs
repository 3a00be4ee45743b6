/*
 * Declares storage for ProdutoPorAtividade records keyed by string, with activity-type queries and
 * the latest-update date from IRepositoryGetLastUpdatedItem.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Repositories
{

    public interface IProdutoPorAtividadeRepository : IRepository<ProdutoPorAtividade, string>, IRepositoryGetLastUpdatedItem
    {
        /// <summary>
        /// The estagio id is nullable, so callers may pass null.
        /// </summary>
        Task<IEnumerable<ProdutoPorAtividadeDTO>> GetByprodutoAtividade(int idProdutoPrincipal, Enums.AtividadePadrao tipoAtividade, int? idestagio);
        /// <summary>
        /// The same query without a principal produto id.
        /// </summary>
        Task<IEnumerable<ProdutoPorAtividadeDTO>> GetByprodutoAtividade(Enums.AtividadePadrao tipoAtividade, int? idestagio);
        /// <summary>
        /// Overloads the inherited parameterless GetAllAsync with a nullable change date.
        /// </summary>
        Task<IEnumerable<ProdutoPorAtividade>> GetAllAsync(DateTime? dataAlteracao);
    }
}
