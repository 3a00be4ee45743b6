/*
 * Maps a specific location to the "localizacao_especifica" table. It points to its sub-location
 * through IdSub.
 */
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    [Table("localizacao_especifica")]
    public class LocalizacaoEspecifica : IEntityId<int>, IEntityDescricao
    {
        /// <inheritdoc />
        public string Descricao { get; set; }

        /// <summary>
        /// Not indexed, so filtering specific locations by sub-location scans the table.
        /// </summary>
        public int IdSub { get; set; }

        /// <inheritdoc />
        [PrimaryKey]
        public int Id { get; set; }
    }
}
