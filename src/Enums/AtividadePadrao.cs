using System.ComponentModel.DataAnnotations;

namespace FENLEVIA.App.Enums
{
    /// <summary>
    /// Atividade contém campos agregando regras padrão, que definem alguns comportamentos do sistema.
    /// </summary>
    public enum AtividadePadrao
    {
        Plantio = 0,
        Descarte = 1,
        Colheita = 2,
        /// <summary>
        /// The value 3 is skipped; stored values must not be renumbered.
        /// </summary>
        TransplanteDeMudas = 4,
        [Display(Name = "Alteração de Estágio")]
        AlteracaoEstagio = 5,
        [Display(Name = "Alteração de Localização")]
        AlteracaoLocalizacao = 6,
        Multiplicacao = 7,
        [Display(Name = "Plantio - Preenchimento de Recipiente")]
        PreenchimentoRecipiente = 8,
        /// <summary>
        /// Normal activities take no special system rule.
        /// </summary>
        Normal = 9,
        Divisao = 10,
        /// <summary>
        /// The trailing space in the display name is shown as is.
        /// </summary>
        [Display(Name = "Entrega de Lotes ")]
        EntregaLotes = 11,
        ProdutoComercialClassificacao = 12,
        [Display(Name = "Packing")]
        Packing = 13,
        DescarteParcial = 14,
        Transformacao = 15,
        AlteracaoDeEmpresa = 16,
        CicloProdutivo = 17,
        SubtraiQTInsumoUsadoLote = 18,
        /// <summary>
        /// A system activity, kept apart from PreenchimentoRecipiente (8), which users choose.
        /// </summary>
        PreenchimentoDeRecipiente = 100, // existe a atividade "plantio - preenchimento de recipiente", mas esta atividade é de sistema
        LimpezaDeRecipiente = 101
    };
}
