/*
 * Maps one component line of a product to the "produtos_composicao" table: which product takes
 * part in IdProduto and in what quantity.
 */
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    [Table("produtos_composicao")]
    public class ProdutoComposicao : IEntityId<int>
    {
        /// <summary>
        /// Indexed so that every component of one product can be read quickly.
        /// </summary>
        [Indexed]
        public int IdProduto { get; set; }

        public int IdProdutoCompoe { get; set; }

        public decimal Quantidade { get; set; }

        /// <inheritdoc />
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Kept as text and not parsed in this class.
        /// </summary>
        public string DataAlteracao { get; set; }
    }
}
