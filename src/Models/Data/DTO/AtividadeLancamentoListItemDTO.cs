namespace FENLEVIA.App.Models.Data.DTO
{
    /// <summary>
    /// Row of the list of finished entries: the entry with its children, plus the display text
    /// built on read from the configured properties (see ConfigListaExibicao).
    /// </summary>
    public class AtividadeLancamentoListItemDTO : AtividadeLancamentoDTO
    {
        public string Descricao => Utilities.Helpers.ConfigListaExibicao.GetAtividadeLancadaDescricaoBasedOnSettings(this);
    }
}
