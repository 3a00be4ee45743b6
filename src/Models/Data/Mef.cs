/*
 * Maps an entry with a description and an observation to the "mefs" table, keyed by an int Id.
 */
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    [Table("mefs")]
    public class Mef : IEntityId<int>, IEntityDescricao
    {
        /// <inheritdoc />
        public string Descricao { get; set; }

        public string Observacao { get; set; }

        /// <inheritdoc />
        [PrimaryKey]
        public int Id { get; set; }
    }
}
