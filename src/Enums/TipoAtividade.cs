namespace FENLEVIA.App.Enums
{
    public enum TipoAtividade
    {
        /// <summary>
        /// Implicit values 0 and 1.
        /// </summary>
        DeduzEstoqueDoInsumo,
        AcresceEstoqueDoInsumo,
        /// <summary>
        /// Another name for DeduzEstoqueDoInsumo (same value), used where products are recorded
        /// with factor -1.
        /// </summary>
        SubtraiEstoqueDoInsumo = DeduzEstoqueDoInsumo
    }
}
