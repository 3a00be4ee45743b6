/*
 * ProdutoComposicao with two added string fields, Produto and ProdutoCompoe.
 */
namespace FENLEVIA.App.Models.Data.DTO
{
    public class ProdutoComposicaoDTO : ProdutoComposicao
    {
        public string Produto { get; set; }
        public string ProdutoCompoe { get; set; }
    }
}
