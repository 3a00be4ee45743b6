/*
 * ProdutoResultadoColheita with two added string fields and an IdLote integer.
 */
namespace FENLEVIA.App.Models.Data.DTO
{
    public class ProdutoResultadoColheitaDTO : ProdutoResultadoColheita
    {
        public string Produto { get; set; }
        public string ProdutoResultadoColheita { get; set; }
        public int IdLote { get; set; }
    }
}
