using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Informa os ciclos produtivos disponíveis para seleção
    /// </summary>
    [Table("ciclos_produtivos")]
    public class CicloProdutivo : IEntityId<int>, IEntityDescricao
    {
        public string Descricao { get; set; }

        /// <summary>
        /// The key is assigned from outside; no AutoIncrement is declared.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
    }
}
