using FENLEVIA.App.Abstractions;
using SQLite;
using System;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Maps a planned activity for a lot to the "planejamentos" table. It stores dates, cost,
    /// quantities, cycle and stage. The detail object lives in memory only, while its JSON text is
    /// kept in the stored AtividadeDetalhe column.
    /// </summary>
    [Table("planejamentos")]
    public class Planejamento : IEntityId<int>
    {
        /// <inheritdoc />
        [PrimaryKey]
        public int Id { get; set; }
        public DateTime Data { get; set; }
        /// <summary>
        /// Formats with the current culture's short date pattern, so the text depends on the device
        /// locale.
        /// </summary>
        public string DataS => Data.ToShortDateString();
        public int Status { get; set; }
        public int IdAtividade { get; set; }
        public int Area { get; set; }
        public decimal Custo { get; set; }
        public int IdLote { get; set; }
        public int? IdLoteOrigem { get; set; }
        public decimal QuantidadeLote { get; set; }
        public decimal FatorMultiplicacao { get; set; }
        public decimal TaxaPerda { get; set; }
        public int IdCicloProdutivo { get; set; }
        public int IdEstagio { get; set; }
        public DateTime? DataRealizado { get; set; }
        /// <summary>
        /// Is null when DataRealizado is null.
        /// </summary>
        public string DataRealizadoS => DataRealizado?.ToShortDateString();
        public int? IdAtividadeDetalhe { get; set; }

        /// <summary>
        /// Backing field for Detalhe. Only this in-memory copy holds the full object, because
        /// Detalhe is ignored by SQLite.
        /// </summary>
        private PlanejamentoDetalhe _detalhe;
        [Ignore]
        public PlanejamentoDetalhe Detalhe
        {
            get => _detalhe;
            set
            {
                // Copies the detail's JSON into AtividadeDetalhe. Assigning null leaves the
                // previous AtividadeDetalhe text in place.
                _detalhe = value;
                if (value != null)
                    AtividadeDetalhe = value.Atividade_JSON;
            }
        }
        public string AtividadeDetalhe { get; set; }
    }
}
