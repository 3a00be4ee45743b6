/*
 * Reads and bulk-writes produtos: a full wipe and a bulk insert, a list filtered by any of several
 * product types and ordered by description, and the change-date reads used for synchronisation.
 * GetLastUpdatedItem takes the latest parsed DataAlteracao over the whole table, falling back to a
 * fixed date when no row carries one.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class ProdutoRepository : Repository<Produto, int>, IProdutoRepository, IRepositoryGetLastUpdatedItem
    {
        public ProdutoRepository(ISqlService sqlService) : base(sqlService)
        { }

        public Task DeleteAll()
        {
            Connection.DeleteAll<Produto>();

            return Task.FromResult(0);
        }

        public Task InsertBulk(IEnumerable<Produto> list)
        {
            Connection.InsertAll(list);

            return Task.FromResult(0);
        }

        public async Task<IEnumerable<Produto>> GetAllByTipoAsync(params Enums.TipoProduto[] tipos)
        {
            // Builds an OR group from the enum's integer values; for two types valued 1 and 3 the
            // result is "AND (  p.TipoNovo = 1 OR  p.TipoNovo = 3 ) ".
            string sqlWhere = "";
            foreach (Enums.TipoProduto tipo in tipos)
            {
                if (!string.IsNullOrEmpty(sqlWhere))
                    sqlWhere += " OR ";
                else
                    sqlWhere = "AND ( ";

                sqlWhere += $" p.TipoNovo = {(int)tipo}";
            }

            // With no types given, the clause stays empty and every product is returned.
            if (!string.IsNullOrEmpty(sqlWhere))
                sqlWhere += " ) ";

            // The (1=1) condition lets the optional clause start with AND.
            return await Task.FromResult(Connection.Query<Produto>($@"SELECT * FROM produtos AS p
                WHERE (1=1)  {sqlWhere}
                ORDER BY p.Descricao"));
        }

        /// <summary>
        /// Rows with a DataAlteracao are read and compared as parsed dates against the given
        /// date; a null date returns every row that has a DataAlteracao.
        /// </summary>
        public async Task<IEnumerable<Produto>> GetAllAsync(DateTime? dataAlteracao)
        {
            return await Task.FromResult(Connection.Query<Produto>(@"SELECT * FROM produtos AS p
                WHERE p.DataAlteracao > ?", "").Where(i => dataAlteracao == null || Convert.ToDateTime(i.DataAlteracao) > dataAlteracao.Value));
        }

        public async Task<DateTime> GetLastUpdatedItem()
        {
            var busca = await GetAllAsync();

            // Max would throw on an empty sequence, so a table with no dated rows gets the fixed
            // fallback date.
            if (busca == null || !busca.Any() || !busca.Any(i=> !string.IsNullOrEmpty(i.DataAlteracao)))
                return await Task.FromResult(new DateTime(1989, 01, 01));

            return await Task.FromResult(busca.Where(i => !string.IsNullOrEmpty(i.DataAlteracao)).Max(i => Convert.ToDateTime(i.DataAlteracao)));
        }
    }
}
