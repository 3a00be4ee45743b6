/*
 * Maps the atividade_lancamento_mefs SQLite table. Each row ties an IdMef number to an entry, with
 * its own start and end dates and times and a change date.
 */
using System;
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Informa os mefs que foram designados para o lançamento das atividades
    /// </summary>
    [Table("atividade_lancamento_mefs")]
    public class AtividadeLancamentoMef : IEntityId<string>
    {
        public AtividadeLancamentoMef()
        {
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// A text key that matches the entry's GUID-style Id; the index speeds up loading all mef
        /// rows of one entry.
        /// </summary>
        [Indexed]
        public string IdAtividadeLancamento { get; set; }
        public int IdMef { get; set; }
        public TimeSpan HoraInicial { get; set; }
        public TimeSpan HoraFinal { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public DateTime DataAlteracao { get; set; }

        [PrimaryKey]
        public string Id { get; set; }
    }
}
