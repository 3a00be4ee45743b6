/*
 * Maps the alvos_avaliacoes SQLite table through sqlite-net: each row has a description, an IdAlvo
 * number and an Ordem number.
 */
using SQLite;
using FENLEVIA.App.Abstractions;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Informa as opções de avaliação
    /// </summary>
    [Table("alvos_avaliacoes")]
    public class AlvoAvaliacao : FENLEVIA.App.Abstractions.IEntityId<int>, FENLEVIA.App.Abstractions.IEntityDescricao
    {
        public string Descricao { get; set; }

        public int IdAlvo { get; set; }

        public int Ordem { get; set; }

        /// <summary>
        /// The integer key has no AutoIncrement attribute, so the value set on the object is the
        /// one stored.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
    }
}
