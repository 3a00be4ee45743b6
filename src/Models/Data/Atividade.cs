using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Enums;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Informa as atividades que poderão ser selecionadas pelo funcionario para o lançamento das entradas diárias.
    /// </summary>
    [Table("atividades")]
    public class Atividade : IEntityId<int>, IEntityDescricao
    {
        public string Descricao { get; set; }

        public AtividadePadrao AtividadePadrao { get; set; }

        public int IdGrupo { get; set; }

        public TipoAtividade Tipo { get; set; }

        public int? IdInsumo { get; set; }

        /// <summary>
        /// Utilizado somente para atividades de colunas personalizadas, define o padrão do valor (em texto) de todas as colunas da lista.
        /// </summary>
        public string Padrao { get; set; }

        public bool SomenteGestor { get; set; }

        public bool InformarMovimento { get; set; }

        public bool InformarLotes { get; set; }

        public bool InformarLocalizacao { get; set; }

        public bool InformarAlvo { get; set; }

        public bool PermiteSemFuncionario { get; set; }

        public bool InformarRequisicao { get; set; }

        /// <summary>
        /// Plain int rather than nullable, so "no following activity" has to be a sentinel such as
        /// zero.
        /// </summary>
        public int IdAtividadeSequencial { get; set; }

        public int IdSituacao { get; set; }

        public bool AlteraInsumo { get; set; }

        public bool InformarLeituraDeMovimentoPorQrCode { get; set; }

        public int Sequencia { get; set; }

        public bool APPOnline { get; set; }

        public bool QRCodeNumeroLoteReservado { get; set; }

        /// <summary>
        /// Assigned from outside; no AutoIncrement is declared.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
    }
}
