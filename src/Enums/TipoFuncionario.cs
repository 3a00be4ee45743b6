namespace FENLEVIA.App.Enums
{
    public enum TipoFuncionario
    {
        /// <summary>
        /// Sole member, so its value is 0, the enum's default.
        /// </summary>
        Funcao
    }
}
