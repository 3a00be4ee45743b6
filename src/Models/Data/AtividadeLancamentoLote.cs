/*
 * Maps the atividade_lancamento_lotes SQLite table. Each row ties a lot number to an entry, with
 * the lot, movement and container quantities, plus a text column for the QR code data.
 */
using System;
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Informa os lotes que foram selecionados para o lançamento das atividades
    /// </summary>
    [Table("atividade_lancamento_lotes")]
    public class AtividadeLancamentoLote : IEntityId<string>
    {
        public AtividadeLancamentoLote()
        {
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Two separate indexes let rows be fetched either by entry or by lot.
        /// </summary>
        [Indexed]
        public string IdAtividadeLancamento { get; set; }

        [Indexed]
        public int IdLote { get; set; }

        public decimal QuantidadeLote { get; set; }

        public decimal QuantidadeMovimento { get; set; }

        public decimal QuantidadeMovimentoRecipiente { get; set; }

        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Kept as plain text; the table does not interpret its content.
        /// </summary>
        public string MovimentoRecipienteQrCodeObj { get; set; }
    }
}
