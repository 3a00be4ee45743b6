using FENLEVIA.App.Abstractions;
using SQLite;
using System.Collections.Generic;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Note written about a production lot. Its photos are MPImage rows whose IdVinculo is this
    /// note's Id; Images is not a column and is filled separately.
    /// </summary>
    [Table("historicos_lotes")]
    public class LoteHistorico : IEntityId<string>
    {
        public LoteHistorico()
        {
            Images = new List<MPImage>();
        }

        [PrimaryKey]
        public string Id { get; set; }

        public int IdLote { get; set; }

        public string Historico { get; set; }

        [Ignore]
        public List<MPImage> Images { get; set; }
    }
}
