/*
 * Extends AtividadeLancamentoFuncionario with a NomeFuncionario string; nothing here sets it.
 */
namespace FENLEVIA.App.Models.Data.DTO
{
    public class AtividadeLancamentoFuncionarioDTO : AtividadeLancamentoFuncionario
    {
        public string NomeFuncionario { get; set; }
    }
}
