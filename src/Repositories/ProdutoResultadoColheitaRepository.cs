/*
 * Reads harvest result rows for products, either for one integer product id or for a
 * comma-separated list of ids, plus the change-date reads used for synchronisation.
 * GetLastUpdatedItem scans the whole table through the base GetAllAsync and returns the latest
 * parsed DataAlteracao, or a fixed fallback date when no row has one.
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
    public class ProdutoResultadoColheitaRepository : Repository<ProdutoResultadoColheita, int>, IProdutoResultadoColheitaRepository, IRepositoryGetLastUpdatedItem
    {
        public ProdutoResultadoColheitaRepository(ISqlService sqlService) : base(sqlService)
        { }

        public Task<IEnumerable<ProdutoResultadoColheitaDTO>> GetFullByProdutoAsync(string idProduto)
        {
            // Each non-empty piece of the comma-separated text adds one placeholder and one
            // parameter, so placeholders and values stay in step.
            string sqlWhere = "";
            var parametros = new List<object>();
            // A null idProduto throws here. For "5,,7" the empty middle piece is skipped, giving
            // "AND (  pr.IdProduto = ? OR  pr.IdProduto = ? ) " bound to "5" and "7"; pieces are
            // not trimmed.
            var idsProdutos = idProduto.Split(',');
            foreach (var id in idsProdutos)
            {
                if (!string.IsNullOrEmpty(id))
                {
                    if (!string.IsNullOrEmpty(sqlWhere))
                        sqlWhere += " OR ";
                    else
                        sqlWhere = "AND ( ";

                    sqlWhere += " pr.IdProduto = ?";
                    parametros.Add(id);
                }
            }

            // If no usable id remains, as with an empty string, no filter is added and every row
            // is returned.
            if (!string.IsNullOrEmpty(sqlWhere))
                sqlWhere += " ) ";

            return Task.FromResult<IEnumerable<ProdutoResultadoColheitaDTO>>(Connection.Query<ProdutoResultadoColheitaDTO>(
                $@"
                SELECT pr.*
                FROM produtos_resultado_colheita pr
                WHERE (1=1)  {sqlWhere}", parametros.ToArray()));
        }

        /// <summary>
        /// Same table, queried with a single integer id and no splitting.
        /// </summary>
        public Task<IEnumerable<ProdutoResultadoColheitaDTO>> GetFullByProdutoAsync(int idProduto)
        {
            return Task.FromResult<IEnumerable<ProdutoResultadoColheitaDTO>>(Connection.Query<ProdutoResultadoColheitaDTO>(
                $@"
                SELECT pr.*
                FROM produtos_resultado_colheita pr
                WHERE 
                    pr.IdProduto = ?", idProduto));
        }

        /// <summary>
        /// Compares the parsed dates; a null date returns every row that carries a date.
        /// </summary>
        public async Task<IEnumerable<ProdutoResultadoColheita>> GetAllAsync(DateTime? dataAlteracao)
        {
            return await Task.FromResult(Connection.Query<ProdutoResultadoColheita>(@"SELECT * FROM produtos_resultado_colheita AS p
                WHERE p.DataAlteracao > ?", "").Where(i => dataAlteracao == null || Convert.ToDateTime(i.DataAlteracao) > dataAlteracao.Value));
        }

        public async Task<DateTime> GetLastUpdatedItem()
        {
            var busca = await GetAllAsync();

            // Max on an empty sequence throws, hence the fallback when no row carries a date.
            if (busca == null || !busca.Any() || !busca.Any(i => !string.IsNullOrEmpty(i.DataAlteracao)))
                return await Task.FromResult(new DateTime(1989, 01, 01));

            return await Task.FromResult(busca.Where(i => !string.IsNullOrEmpty(i.DataAlteracao)).Max(i => Convert.ToDateTime(i.DataAlteracao)));
        }
    }
}
