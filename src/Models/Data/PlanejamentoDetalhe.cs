/*
 * Holds an id and an activity JSON text that Planejamento copies into its stored column.
 */
using FENLEVIA.App.Abstractions;

namespace FENLEVIA.App.Models.Data
{
    public class PlanejamentoDetalhe : IEntityId<int>
    {
        /// <inheritdoc />
        public int Id { get; set; }
        public string Atividade_JSON { get; set; }
    }
}
