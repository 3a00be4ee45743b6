/*
 * Loads production cycles, keyed by int, that are linked to any of a set of product ids passed as
 * one comma-separated string.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class CicloProdutivoRepository : Repository<CicloProdutivo, int>, ICicloProdutivoRepository
    {
        public CicloProdutivoRepository(ISqlService sqlService) : base(sqlService)
        {
        }

        /// <summary>
        /// Each comma-separated piece, empty ones included, becomes one OR-ed placeholder. For
        /// example, "3,5" yields WHERE ( cpp.IdProduto = ? OR  cpp.IdProduto = ?) with arguments 3
        /// and 5. GROUP BY collapses a cycle matched through several products into one row.
        /// </summary>
        public Task<IEnumerable<CicloProdutivo>> GetFullByProdutoAsync(string idProduto)
        {
            string sqlOR = "";
            List<object> parametros = new List<object>();
            string[] aProduto = idProduto.Split(',');
            foreach (string produto in aProduto)
            {
                if (!string.IsNullOrEmpty(sqlOR)) { sqlOR += " OR "; }
                sqlOR += " cpp.IdProduto = ?";
                parametros.Add(produto);
            }

            return Task.FromResult(Connection.Query<CicloProdutivo>(string.Format(@"
                SELECT cp.*
                FROM ciclos_produtivos cp
                INNER JOIN ciclos_produtivos_produto cpp ON cpp.IdEstagio= cp.Id
                WHERE ({0})
                GROUP BY cp.Id, cp.Descricao", sqlOR), parametros.ToArray()) as IEnumerable<CicloProdutivo>);
        }
    }
}
