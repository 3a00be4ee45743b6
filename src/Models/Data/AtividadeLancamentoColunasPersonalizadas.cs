using System;
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Armazena os valores das colunas personalizadas, para as atividades do tipo de lista personalizada.
    /// </summary>
    [Table("atividade_lancamento_colunas_personalizadas")]
    public class AtividadeLancamentoColunasPersonalizadas : IEntityId<string>
    {
        public AtividadeLancamentoColunasPersonalizadas()
        {
            // GUID key made locally, so values can be saved offline before sync.
            Id = Guid.NewGuid().ToString();
        }

        [PrimaryKey]
        public string Id { get; set; }

        public int IdColuna { get; set; }

        /// <summary>
        /// Indexed because all column values of one entry are loaded together.
        /// </summary>
        [Indexed]
        public string IdAtividadeLancamento { get; set; }

        /// <summary>
        /// Kept as text whatever the column type, matching Atividade.Padrao.
        /// </summary>
        public string Valor { get; set; }
    }
}
