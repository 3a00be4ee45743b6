/*
 * Maps the situacao table: each row has an Id primary key, a description, Producao and Atividade
 * flags, and a color string.
 */
using FENLEVIA.App.Abstractions;
using SQLite;
using System.Net.Http.Headers;

namespace FENLEVIA.App.Models.Data
{
    [Table("situacao")]
    public class Situacao : IEntityId<int>, IEntityDescricao
    {
        public string Descricao { get; set; }
        public bool Producao { get; set; }
        public bool Atividade { get; set; }
        public string Color { get; set; }

        [SQLite.PrimaryKey]
        public int Id { get; set; }
    }
}
