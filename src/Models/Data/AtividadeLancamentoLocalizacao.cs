/*
 * Maps the atividade_lancamento_localizacoes SQLite table. Each row ties a location to an entry
 * through the text IdAtividadeLancamento, with optional sub, specific, stage and cycle numbers and
 * its own dates.
 */
using System;
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Informa as localizacoes que foram selecionados para o lançamento das atividades
    /// </summary>
    [Table("atividade_lancamento_localizacoes")]
    public class AtividadeLancamentoLocalizacao : IEntityId<string>
    {
        public AtividadeLancamentoLocalizacao()
        {
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// A text key that matches the GUID-style Id of the entry; the index makes fetching an
        /// entry's rows faster.
        /// </summary>
        [Indexed]
        public string IdAtividadeLancamento { get; set; }

        public string IdLocalizacao { get; set; }

        /// <summary>
        /// The nullable numbers below are stored as NULL when left unset, which is distinct from
        /// zero.
        /// </summary>
        public int? IdLocalizacaoSub { get; set; }

        public int? IdLocalizacaoEspecifica { get; set; }

        public int? IdEstagio { get; set; }

        public int? IdCicloProdutivo { get; set; }

        public DateTime DataInicial { get; set; }

        public DateTime DataFinal { get; set; }

        public DateTime DataAlteracao { get; set; }

        [PrimaryKey]
        public string Id { get; set; }
    }
}
