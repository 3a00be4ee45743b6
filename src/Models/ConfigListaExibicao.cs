/*
 * Holds a property name plus the prefix and suffix text set alongside it for a displayed list.
 */
namespace FENLEVIA.App.Models
{
    public class ConfigListaExibicao
    {
        public string Propriedade { get; set; }
        public string PropriedadePrefix { get; set; }
        public string PropriedadeSufix { get; set; }
    }
}
