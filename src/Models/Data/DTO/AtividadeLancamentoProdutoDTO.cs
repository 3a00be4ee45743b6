/*
 * Extends AtividadeLancamentoProduto with a DescricaoProduto string; nothing here sets it.
 */
namespace FENLEVIA.App.Models.Data.DTO
{
    public class AtividadeLancamentoProdutoDTO : AtividadeLancamentoProduto
    {
        public string DescricaoProduto { get; set; }
    }
}
