/*
 * Maps a production lot to the "lotes" table. It stores the product, planting data,
 * classification, container counts, status, several lifecycle dates and balance quantities. Many
 * references appear as a nullable Id next to a text name, such as IdVariedade and Variedade, so
 * both come back in the same row. Only Empresa and the primary key are indexed.
 */
using FENLEVIA.App.Abstractions;
using SQLite;
using System;

namespace FENLEVIA.App.Models.Data
{
    [Table("lotes")]
    public class Lote : IEntityId<int>
    {
        /// <summary>
        /// Indexed so that lots can be filtered by company quickly.
        /// </summary>
        [Indexed]
        public int Empresa { get; set; }

        public string NrLote { get; set; }

        public int IdProduto { get; set; }

        public DateTime? PlantioData { get; set; }

        public string PlantioSemana { get; set; }

        public int? IdVariedade { get; set; }

        public string Variedade { get; set; }

        public int? IdProdutoGrupo { get; set; }

        public string ProdutoGrupo { get; set; }

        public int? IdProdutoSubGrupo { get; set; }

        public string ProdutoSubGrupo { get; set; }

        public int? IdProdutoEspecie { get; set; }

        public string ProdutoEspecie { get; set; }

        public int? IdLocalizacao { get; set; }

        /// <summary>
        /// The totals here and the *Saldo balances further down are stored as separate columns.
        /// Nothing in this class derives one from the other.
        /// </summary>
        public decimal Quantidade { get; set; }

        public decimal QuantidadeRecipiente { get; set; }

        public int? CapacidadeRecipiente { get; set; }

        public int IdSituacao { get; set; }

        public int? IdStatus { get; set; }

        public int? IdRecipiente { get; set; }

        public int? IdCultura { get; set; }
        public string Cultura { get; set; }

        public int? IdCicloProdutivo { get; set; }

        public string Observacao { get; set; }

        public bool ProdutoProgramavel { get; set; }

        /// <inheritdoc />
        [PrimaryKey]
        public int Id { get; set; }

        public DateTime? DataInclusao { get; set; }

        public DateTime? Data { get; set; }

        public DateTime? DataLancamento { get; set; }

        public DateTime? DataEntrega { get; set; }

        public DateTime? DataDescarte { get; set; }

        public string DescricaoEspecie { get; set; }

        public string Recipiente { get; set; }

        public string Cliente { get; set; }

        public decimal QuantidadeSaldo { get; set; }

        public decimal QuantidadeRecipienteSaldo { get; set; }
    }
}
