namespace FENLEVIA.App.Enums
{
    public enum TipoAtividade
    {
        /// <summary>
        /// Implicit values 0 and 1.
        /// </summary>
        DeduzEstoqueDoInsumo,
        AcresceEstoqueDoInsumo
    }
}
