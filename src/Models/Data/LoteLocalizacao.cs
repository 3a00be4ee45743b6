/*
 * Maps one placement of a lot at a location and stage over a date range to the "lote_localizacao"
 * table, tied to the activity entry that recorded it.
 */
using FENLEVIA.App.Abstractions;
using SQLite;
using System;

namespace FENLEVIA.App.Models.Data
{
    [Table("lote_localizacao")]
    public class LoteLocalizacao : IEntityId<int>
    {
        /// <summary>
        /// Indexed so that a lot's placement history can be read quickly.
        /// </summary>
        [Indexed]
        public int IdLote { get; set; }
        public string IdLocalizacao { get; set; }
        /// <summary>
        /// Unlike the nullable ids in DetalheAtividadeLancamento, these are plain ints, so a
        /// missing value is stored as 0.
        /// </summary>
        public int IdSubLocalizacao { get; set; }
        public int IdLocalizacaoEspecifica { get; set; }
        public int IdEstagio { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public int IdAtividadeLancamento { get; set; }

        [PrimaryKey]
        public int Id { get; set; }
    }
}
