/*
 * Maps the status table: each row holds an Id primary key and a description.
 */
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    [Table("status")]
    public class Status : IEntityId<int>, IEntityDescricao
    {
        public string Descricao { get; set; }

        [SQLite.PrimaryKey]
        public int Id { get; set; }
    }
}
