/*
 * Reads product-per-activity rows, keyed by string, filtered by activity type and by stage and
 * optionally also by main product. It also offers the same change-date reads used for
 * synchronisation as the other product repositories. The stage condition is chosen in C# before
 * the query is sent: a stage value adds an equality placeholder, while a null stage requires
 * IdEstagio to be NULL.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Models.Data.DTO;

namespace FENLEVIA.App.Repositories
{
    public class ProdutoPorAtividadeRepository : Repository<ProdutoPorAtividade, string>, IProdutoPorAtividadeRepository, IRepositoryGetLastUpdatedItem
    {
        public ProdutoPorAtividadeRepository(ISqlService sqlService) : base(sqlService)
        { }

        /// <summary>
        /// For example, idestagio 4 appends " AND ppa.IdEstagio = ? " and the third argument fills
        /// it, while a null idestagio matches only rows with no stage. Both joins are INNER, so
        /// rows whose product or main product is missing are dropped.
        /// </summary>
        public Task<IEnumerable<ProdutoPorAtividadeDTO>> GetByprodutoAtividade(int idProdutoPrincipal, Enums.AtividadePadrao tipoAtividade, int? idestagio)
        {
            return Task.FromResult<IEnumerable<ProdutoPorAtividadeDTO>>(Connection.Query<ProdutoPorAtividadeDTO>(
                $@"SELECT
                ppa.*,
                p.Descricao AS ProdutoDescricao,
                pp.Descricao AS ProdutoPrincipalDescricao
                FROM produtos_poratividade AS ppa
                INNER JOIN produtos  AS p ON p.Id=ppa.IdProduto
                INNER JOIN produtos  AS pp ON pp.Id=ppa.IdProdutoPrincipal
                WHERE 
                    ppa.IdProdutoPrincipal = ? AND ppa.TipoAtividade = ? {(idestagio.HasValue ? $" AND ppa.IdEstagio = ? " : " AND ppa.IdEstagio IS NULL ")}", idProdutoPrincipal, tipoAtividade, idestagio));
        }

        /// <summary>
        /// Same stage rule as above, without the main product filter and without the description
        /// columns.
        /// </summary>
        public Task<IEnumerable<ProdutoPorAtividadeDTO>> GetByprodutoAtividade(Enums.AtividadePadrao tipoAtividade, int? idestagio)
        {
            return Task.FromResult<IEnumerable<ProdutoPorAtividadeDTO>>(Connection.Query<ProdutoPorAtividadeDTO>(
                $@"SELECT
                ppa.*
                FROM produtos_poratividade AS ppa
                WHERE 
                    ppa.TipoAtividade = ? {(idestagio.HasValue ? $" AND ppa.IdEstagio = ? " : " AND ppa.IdEstagio IS NULL ")}", tipoAtividade, idestagio));
        }

        /// <summary>
        /// Compares the parsed dates; a null date returns every row that carries a date.
        /// </summary>
        public async Task<IEnumerable<ProdutoPorAtividade>> GetAllAsync(DateTime? dataAlteracao)
        {
            return await Task.FromResult(Connection.Query<ProdutoPorAtividade>(@"SELECT * FROM produtos_poratividade AS p
                WHERE p.DataAlteracao > ?", "").Where(i => dataAlteracao == null || Convert.ToDateTime(i.DataAlteracao) > dataAlteracao.Value));
        }

        public async Task<DateTime> GetLastUpdatedItem()
        {
            // Reads the full table through the base GetAllAsync, and the result is enumerated
            // several times below.
            var busca = await GetAllAsync();

            // A table with no dated rows yields the fixed fallback date.
            if (busca == null || !busca.Any() || !busca.Any(i => !string.IsNullOrEmpty(i.DataAlteracao)))
                return await Task.FromResult(new DateTime(1989, 01, 01));

            return await Task.FromResult(busca.Where(i => !string.IsNullOrEmpty(i.DataAlteracao)).Max(i => Convert.ToDateTime(i.DataAlteracao)));
        }
    }
}
