/*
 * Maps a product to a product it yields at harvest in the "produtos_resultado_colheita" table.
 */
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    [Table("produtos_resultado_colheita")]
    public class ProdutoResultadoColheita : IEntityId<int>
    {
        /// <summary>
        /// Indexed so that the harvest results of one product can be read quickly.
        /// </summary>
        [Indexed]
        public int IdProduto { get; set; }

        public int IdProdutoResultadoColheita { get; set; }
        /// <inheritdoc />
        [PrimaryKey]
        public int Id { get; set; }
        /// <summary>
        /// Kept as text and not parsed in this class.
        /// </summary>
        public string DataAlteracao { get; set; }
    }
}
