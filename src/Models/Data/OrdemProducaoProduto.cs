using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Enums;
using SQLite;
using System;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// One product line of a production order, as received from the server. The order columns
    /// (IdOC, client, seller, dates) repeat on every line of the same order.
    /// </summary>
    [Table("ordens_producao")]
    public class OrdemProducaoProduto : IEntityId<string>
    {
        /// <inheritdoc />
        [PrimaryKey]
        public string Id { get; set; }

        public int IdOC { get; set; }

        public OrdemProducaoExpedicaoSituacao Situacao { get; set; }

        public int Empresa { get; set; }

        public int IdCliente { get; set; }

        public int IdVendedor { get; set; }

        public DateTime DataAbertura { get; set; }

        public DateTime DataEntrega { get; set; }

        public string NomeCliente { get; set; }

        public string NomeVendedor { get; set; }

        public string CodigoRetornoIntegracao { get; set; }

        public int IdProduto { get; set; }

        public int? IdPedidoDeVendaProduto { get; set; }

        public string DescricaoProduto { get; set; }

        /// <summary>
        /// Quantity of the line still to be shipped.
        /// </summary>
        public decimal QuantidadeSaldo { get; set; }
    }
}
