using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Informa as áreas que são alvos e que podem ser selecionadas pelo funcionario.
    /// </summary>
    [Table("alvos")]
    public class Alvo : IEntityId<int>, IEntityDescricao
    {
        public string Descricao { get; set; }

        /// <summary>
        /// The key is assigned from outside, not generated here, since int keys are not
        /// auto-incremented without AutoIncrement.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
    }
}
