/*
 * Maps a stage of a production cycle to the "estagios" table. It stores a display order and an
 * optional parent stage.
 */
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    [Table("estagios")]
    public class Estagio : IEntityId<int>, IEntityDescricao
    {
        /// <summary>
        /// Indexed so that every stage of one cycle can be fetched quickly.
        /// </summary>
        [Indexed]
        public int IdCicloProdutivo { get; set; }

        public string Descricao { get; set; }

        public int Ordem { get; set; }

        /// <summary>
        /// Nullable, so a stage need not reference another stage.
        /// </summary>
        public int? IdEstagioPai { get; set; }

        /// <inheritdoc />
        [PrimaryKey]
        public int Id { get; set; }
    }
}
