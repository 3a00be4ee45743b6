/*
 * Maps a company row to the "empresas" table, keyed by an int Id. It exposes its name through the
 * shared Descricao property.
 */
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    [Table("empresas")]
    public class Empresa : IEntityId<int>, IEntityDescricao
    {
        /// <inheritdoc />
        [Ignore]
        public string Descricao
        {
            // Descricao reads and writes Nome. Because it is marked Ignore, the name is stored
            // only once, in the Nome column.
            get => Nome;
            set => Nome = value;
        }

        public string Nome { get; set; }

        /// <inheritdoc />
        [PrimaryKey]
        public int Id { get; set; }

        public int Codigo { get; set; }

        public string CNPJ { get; set; }

        public int? IdAssinatura { get; set; }
    }
}
