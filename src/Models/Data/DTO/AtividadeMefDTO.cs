/*
 * Extends the activity-to-MEF link with a Mef display string, and adds an extension method that
 * builds this DTO from a base link.
 */
namespace FENLEVIA.App.Models.Data.DTO
{
    public class AtividadeMefDTO : AtividadeMef
    {
        public string Mef { get; set; }
    }

    public static class AtividadeMefDTOHelper
    {
        public static AtividadeMefDTO Map(this AtividadeMef atividadeMef)
        {
            // Only the three keys are copied; Mef stays null until a caller sets it.
            return new AtividadeMefDTO
            {
                Id = atividadeMef.Id,
                IdAtividade = atividadeMef.IdAtividade,
                IdMef = atividadeMef.IdMef
            };
        }
    }
}
