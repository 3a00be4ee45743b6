/*
 * The only table identifier for custom columns, with implicit value 0.
 */
namespace FENLEVIA.App.Enums
{
    public enum TipoTabelaColunaPersonalizada
    {
        TBLPLANTI_MANEJOLANCAMENTOS
    }
}
