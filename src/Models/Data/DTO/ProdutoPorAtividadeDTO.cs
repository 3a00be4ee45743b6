/*
 * ProdutoPorAtividade with two added description strings for display.
 */
namespace FENLEVIA.App.Models.Data.DTO
{
    public class ProdutoPorAtividadeDTO : ProdutoPorAtividade
    {
        public string ProdutoDescricao { get; set; }
        public string ProdutoPrincipalDescricao { get; set; }
    }
}
