/*
 * Kinds of extended event, numbered 0 through 3.
 */
namespace FENLEVIA.App.Models
{
    public enum TipoExtendedEvent
    {
        ListaLote = 0,
        ListaProduto = 1,
        OrdemProducao = 2,
        OrdemProducaoProdutos = 3
    }

    
}
