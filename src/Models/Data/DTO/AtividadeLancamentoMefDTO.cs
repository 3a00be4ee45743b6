/*
 * Extends AtividadeLancamentoMef with a DescricaoMef string; nothing here sets it.
 */
namespace FENLEVIA.App.Models.Data.DTO
{
    public class AtividadeLancamentoMefDTO : AtividadeLancamentoMef
    {
        public string DescricaoMef { get; set; }
    }
}
