/*
 * Reads product composition rows in two ways: for one product, each component row joined to both
 * product descriptions; and, for synchronisation, the rows changed after a date plus the latest
 * change date. GetLastUpdatedItem reads the whole table through the base GetAllAsync and keeps
 * rows with a non-empty DataAlteracao. It parses each of those with Convert.ToDateTime, which uses
 * the current culture and throws on text it cannot parse.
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
    public class ProdutoComposicaoRepository : Repository<ProdutoComposicao, int>, IProdutoComposicaoRepository, IRepositoryGetLastUpdatedItem
    {
        public ProdutoComposicaoRepository(ISqlService sqlService) : base(sqlService)
        { }

        public Task<IEnumerable<ProdutoComposicaoDTO>> GetFullByProdutoAsync(int idProduto)
        {
            // Both joins are INNER, so a composition row whose IdProduto or IdProdutoCompoe
            // matches no product is left out.
            return Task.FromResult<IEnumerable<ProdutoComposicaoDTO>>(Connection.Query<ProdutoComposicaoDTO>(
                $@"
                SELECT pc.*,
                    p.Descricao AS Produto,
                    p2.Descricao AS ProdutoCompoe
                FROM produtos_composicao pc
                INNER JOIN produtos AS p ON pc.IdProduto=p.Id
                INNER JOIN produtos AS p2 ON pc.IdProdutoCompoe=p2.Id
                WHERE 
                    pc.IdProduto = ?", idProduto));
        }

        /// <summary>
        /// Rows with a non-empty DataAlteracao, compared as parsed dates against the given date;
        /// a null date returns every such row.
        /// </summary>
        public async Task<IEnumerable<ProdutoComposicao>> GetAllAsync(DateTime? dataAlteracao)
        {
            return await Task.FromResult(Connection.Query<ProdutoComposicao>(@"SELECT * FROM produtos_composicao AS p
                WHERE p.DataAlteracao > ?", "").Where(i => dataAlteracao == null || Convert.ToDateTime(i.DataAlteracao) > dataAlteracao.Value));
        }

        public async Task<DateTime> GetLastUpdatedItem()
        {
            // The parameterless call resolves to the base table read, not to the date-filtered
            // overload.
            var busca = await GetAllAsync();

            // With no dated rows, a fixed fallback date is returned instead of letting Max fail on
            // an empty sequence.
            if (busca == null || !busca.Any() || !busca.Any(i => !string.IsNullOrEmpty(i.DataAlteracao)))
                return await Task.FromResult(new DateTime(1989, 01, 01));

            return await Task.FromResult(busca.Where(i => !string.IsNullOrEmpty(i.DataAlteracao)).Max(i => Convert.ToDateTime(i.DataAlteracao)));
        }
    }
}
