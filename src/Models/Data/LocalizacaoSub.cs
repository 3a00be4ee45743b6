/*
 * Maps a sub-location to the "localizacao_sub" table. It points to its parent location through a
 * string id.
 */
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    [Table("localizacao_sub")]
    public class LocalizacaoSub : IEntityId<int>, IEntityDescricao
    {
        /// <inheritdoc />
        public string Descricao { get; set; }

        /// <summary>
        /// Uses a string, matching the string key of Localizacao, and is indexed for per-location
        /// queries.
        /// </summary>
        [Indexed]
        public string IdLocalizacao { get; set; }

        /// <inheritdoc />
        [PrimaryKey]
        public int Id { get; set; }
    }
}
