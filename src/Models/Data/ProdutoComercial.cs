/*
 * Links a commercial product to a commercial product group. Padrao marks one row as the default.
 */
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    [Table("produtos_comercial")]
    public class ProdutoComercial : IEntityId<int>
    {
        public int Id { get; set; }
        public int IdGrupoDeProdutoComercial { get; set; }
        public int IdProdutoComercial { get; set; }
        public bool Padrao { get; set; }
    }
}
