/*
 * Maps the atividade_lancamento_funcionarios SQLite table. Each row ties an IdFuncionario number
 * to an entry through the text IdAtividadeLancamento, with its own dates, times and Unidades.
 */
using System;
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Informa os funcionarios que foram designados para o lançamento das atividades
    /// </summary>
    [Table("atividade_lancamento_funcionarios")]
    public class AtividadeLancamentoFuncionario : IEntityId<string>
    {
        public AtividadeLancamentoFuncionario()
        {
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// A text key that matches the GUID-style Id of the entry row; the index speeds up fetching
        /// all rows of one entry.
        /// </summary>
        [Indexed]
        public string IdAtividadeLancamento { get; set; }

        public int IdFuncionario { get; set; }

        public TimeSpan HoraInicial { get; set; }

        public TimeSpan HoraFinal { get; set; }

        public DateTime DataInicial { get; set; }

        public DateTime DataFinal { get; set; }

        public DateTime DataAlteracao { get; set; }

        public decimal Unidades { get; set; }

        [PrimaryKey]
        public string Id { get; set; }
    }
}
