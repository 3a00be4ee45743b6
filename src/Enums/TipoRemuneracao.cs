namespace FENLEVIA.App.Enums
{
    public enum TipoRemuneracao
    {
        /// <summary>
        /// Only member; value 0, so default(TipoRemuneracao) is Hora.
        /// </summary>
        Hora
    }
}
