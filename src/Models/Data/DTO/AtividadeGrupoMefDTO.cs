/*
 * Extends AtividadeGrupoMef with a DescricaoMef string; nothing here sets it.
 */
namespace FENLEVIA.App.Models.Data.DTO
{
    public class AtividadeGrupoMefDTO : AtividadeGrupoMef
    {
        public string DescricaoMef { get; set; }
    }
}
