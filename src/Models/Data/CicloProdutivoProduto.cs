/*
 * Maps one product-to-stage link to the "ciclos_produtivos_produto" table in SQLite. Each new
 * instance gets a GUID string key.
 */
using SQLite;
using System;

namespace FENLEVIA.App.Models.Data
{
    [Table("ciclos_produtivos_produto")]
    public class CicloProdutivoProduto : Abstractions.IEntityId<string>
    {
        /// <inheritdoc />
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Both foreign-key columns are indexed, so lookups by product or by stage avoid a full
        /// scan.
        /// </summary>
        [Indexed]
        public int IdProduto { get; set; }

        [Indexed]
        public int IdEstagio { get; set; }

        public CicloProdutivoProduto()
        {
            // A fresh GUID is assigned on every construction. When a row is loaded, setting the
            // stored Id replaces it.
            this.Id = Guid.NewGuid().ToString();
        }
    }
}
