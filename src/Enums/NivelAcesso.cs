/*
 * Access levels, with Dev at 99, well above Normal and Lider.
 */
namespace FENLEVIA.App.Enums
{
    public enum NivelAcesso
    {
        Normal = 0,
        Lider = 1,
        Dev = 99
    }
}
