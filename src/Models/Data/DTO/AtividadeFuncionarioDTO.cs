/*
 * Extends the employee-to-activity link with a Funcionario display string, and adds an extension
 * method that turns a base record into this DTO.
 */
namespace FENLEVIA.App.Models.Data.DTO
{
    public class AtividadeFuncionarioDTO : AtividadeFuncionario
    {
        public string Funcionario { get; set; }
    }

    public static class AtividadeFuncionarioDTOHelper
    {
        public static AtividadeFuncionarioDTO Map(this AtividadeFuncionario atividadeFuncionario)
        {
            // Only the three keys are copied, so Funcionario stays null until a caller sets it.
            return new AtividadeFuncionarioDTO
            {
                Id = atividadeFuncionario.Id,
                IdFuncionario = atividadeFuncionario.IdFuncionario,
                IdAtividade = atividadeFuncionario.IdAtividade
            };
        }
    }
}
