/*
 * Custom column field types, numbered implicitly from 0 through 4.
 */
namespace FENLEVIA.App.Enums
{
    public enum TipoCampoColunaPersonalizada
    {
        TIPO_VARCHAR, TIPO_INT, TIPO_DECIMAL, TIPO_BIT, TIPO_DATETIME
    }
}
