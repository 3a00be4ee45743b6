using FENLEVIA.App.Abstractions;

namespace FENLEVIA.App.Models.Data.DTO
{
    /// <summary>
    /// Plan row of PlanejamentoRepository's queries: every plan column plus the activity's
    /// description. Descricao is always built on read from the configured properties (see
    /// ConfigListaExibicao).
    /// </summary>
    public class PlanejamentoDTO : Planejamento, IEntityDescricao
    {
        private string _descricao;

        public string Atividade { get; set; }

        public string Descricao
        {
            get => Utilities.Helpers.ConfigListaExibicao.GetPlanejamentoDescricaoBasedOnSettings(this);
            set => _descricao = value;
        }
    }
}
