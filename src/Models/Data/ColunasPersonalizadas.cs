/*
 * Maps a user-defined column and its value to the "colunas_personalizadas" table. Each row gets a
 * fresh GUID key and records the column's name, alias, field type, table type and activity.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Enums;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    [Table("colunas_personalizadas")]
    public class ColunasPersonalizadas : IEntityId<string>
    {
        public ColunasPersonalizadas()
        {
            Id = System.Guid.NewGuid().ToString();
        }
        [PrimaryKey]
        public string Id { get; set; }
        public int IdColuna { get; set; }
        public string NomeColuna { get; set; }
        public string AliasColuna { get; set; }
        public TipoCampoColunaPersonalizada TipoColuna { get; set; }
        public TipoTabelaColunaPersonalizada TipoTabela { get; set; }
        public int IdAtividade { get; set; }
        /// <summary>
        /// Holds the value as text whatever TipoColuna says, so readers must convert it themselves.
        /// </summary>
        public string Valor { get; set; }
    }
}
