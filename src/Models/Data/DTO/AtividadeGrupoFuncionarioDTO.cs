/*
 * Extends the group-to-employee link with a Funcionario display string, and adds an extension
 * method that builds this DTO from a base link.
 */
namespace FENLEVIA.App.Models.Data.DTO
{
    public class AtividadeGrupoFuncionarioDTO : AtividadeGrupoFuncionario
    {
        public string Funcionario { get; set; }
    }

    public static class AtividadeGrupoFuncionarioDTOHelper
    {

        public static AtividadeGrupoFuncionarioDTO Map(this AtividadeGrupoFuncionario atividadeGrupoFuncionario)
        {
            // Only the three keys are copied; Funcionario stays null until a caller fills it.
            return new AtividadeGrupoFuncionarioDTO
            {
                Id = atividadeGrupoFuncionario.Id,
                IdFuncionario = atividadeGrupoFuncionario.IdFuncionario,
                IdGrupoAtividade = atividadeGrupoFuncionario.IdGrupoAtividade
            };
        }
    }
}
