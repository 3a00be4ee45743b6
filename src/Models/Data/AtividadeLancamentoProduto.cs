/*
 * Maps the atividade_lancamento_produtos SQLite table. Each row ties a product number and a
 * quantity to an entry, with optional company, lot and composing product numbers.
 */
using System;
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Informa os produtos que foram selecionados para o lançamento das atividades
    /// </summary>
    [Table("atividade_lancamento_produtos")]
    public class AtividadeLancamentoProduto : IEntityId<string>
    {
        public AtividadeLancamentoProduto()
        {
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Indexed text that matches the entry's GUID-style Id, so one entry's products can be
        /// loaded without scanning the table.
        /// </summary>
        [Indexed]
        public string IdAtividadeLancamento { get; set; }

        public int IdProduto { get; set; }

        public decimal Quantidade { get; set; }

        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Nullable, so a row can leave the company or lot unset, which is stored as NULL rather
        /// than zero.
        /// </summary>
        public int? Empresa { get; set; }

        public int? IdLote { get; set; }

        public decimal QuantidadeOriginal { get; set; }

        public int TipoNovo { get; set; }

        public int? IdProdutoCompoe { get; set; }

        public string QRCodeNumeroLoteReservado { get; set; }
    }
}
