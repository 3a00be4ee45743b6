/*
 * Maps a top-level location to the "localizacao" table. Unlike the sub-location tables, its key is
 * a string.
 */
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    [Table("localizacao")]
    public class Localizacao : IEntityId<string>, IEntityDescricao
    {
        /// <inheritdoc />
        public string Descricao { get; set; }

        /// <inheritdoc />
        [PrimaryKey]
        public string Id { get; set; }
    }
}
