/*
 * Extends the launch-to-lot link with a lot number and product details for display.
 */
using AutoMapper;

namespace FENLEVIA.App.Models.Data.DTO
{
    public class AtividadeLancamentoLoteDTO : AtividadeLancamentoLote
    {
        public string NrLote { get; set; }

        /// <summary>
        /// [IgnoreMap] makes AutoMapper skip these four members, so NrLote is the only added field
        /// it may fill.
        /// </summary>
        [IgnoreMap]
        public string Produto { get; set; }

        [IgnoreMap]
        public int IdProduto { get; set; }

        [IgnoreMap]
        public decimal Quantidade { get; set; }

        [IgnoreMap]
        public decimal QuantidadeRecipiente { get; set; }
    }
}
