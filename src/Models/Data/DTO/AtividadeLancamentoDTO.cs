/*
 * Extends an activity launch with display strings and with the child records that belong to it:
 * location, employees, MEFs, lots, products, custom columns, QR codes and images. Properties
 * without [SQLite.Ignore] can be mapped by SQLite-net to columns of the same name, for example in
 * a query result. The ignored ones are skipped and must be filled by the caller.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Controls;

namespace FENLEVIA.App.Models.Data.DTO
{
    public class AtividadeLancamentoDTO : AtividadeLancamento
    {
        /// <summary>
        /// Every child list except Images is created empty, and the location starts as a blank
        /// object, so callers can add to them at once.
        /// </summary>
        public AtividadeLancamentoDTO()
        {
            this.AtividadeLancamentoLocalizacao = new AtividadeLancamentoLocalizacaoDTO();
            AtividadeLancamentoFuncionarios = new ExtendedList<AtividadeLancamentoFuncionarioDTO>();
            AtividadeLancamentoMefs = new ExtendedList<AtividadeLancamentoMefDTO>();
            AtividadeLancamentoLotes = new ExtendedList<AtividadeLancamentoLoteDTO>();
            AtividadeLancamentoProdutos = new ExtendedList<AtividadeLancamentoProdutoDTO>();
            // AtividadeLancamentoProdutosOriginal is a second list of the same type, separate from
            // AtividadeLancamentoProdutos, so changes to one do not touch the other.
            AtividadeLancamentoProdutosOriginal = new ExtendedList<AtividadeLancamentoProdutoDTO>();
            this.AtividadeLancamentoColunasPersonalizadas = new ExtendedList<AtividadeLancamentoColunasPersonalizadasDTO>();
            AtividadeLancamentoQrCodes = new ExtendedList<AtividadeLancamentoQrCode>();
        }

        public string DescricaoAtividade { get; set; }

        public string Alvo { get; set; }

        public string Avaliacao { get; set; }

        public string DescarteMotivo { get; set; }

        public string NomeEmpresa { get; set; }
        [SQLite.Ignore]
        public Atividade Atividade { get; set; }

        [SQLite.Ignore]
        public AtividadeLancamentoLocalizacaoDTO AtividadeLancamentoLocalizacao { get; set; }

        [SQLite.Ignore]
        public ExtendedList<AtividadeLancamentoFuncionarioDTO> AtividadeLancamentoFuncionarios { get; set; }

        [SQLite.Ignore]
        public ExtendedList<AtividadeLancamentoMefDTO> AtividadeLancamentoMefs { get; set; }

        [SQLite.Ignore]
        public ExtendedList<AtividadeLancamentoLoteDTO> AtividadeLancamentoLotes { get; set; }

        [SQLite.Ignore]
        public ExtendedList<AtividadeLancamentoProdutoDTO> AtividadeLancamentoProdutos { get; set; }

        [SQLite.Ignore]
        public ExtendedList<AtividadeLancamentoProdutoDTO> AtividadeLancamentoProdutosOriginal { get; set; }

        [SQLite.Ignore]
        public ExtendedList<AtividadeLancamentoColunasPersonalizadasDTO> AtividadeLancamentoColunasPersonalizadas { get; set; }

        [SQLite.Ignore]
        public ExtendedList<AtividadeLancamentoQrCode> AtividadeLancamentoQrCodes { get; set; }

        /// <summary>
        /// Unlike the other lists, Images is not created in the constructor, so it is null until
        /// assigned.
        /// </summary>
        [SQLite.Ignore]
        public ExtendedList<MPImage> Images { get; set; }

        /// <summary>
        /// A culture object carried with the launch; nothing here reads it.
        /// </summary>
        [SQLite.Ignore]
        public System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// Has no [SQLite.Ignore], so SQLite-net treats it like the other plain string properties.
        /// </summary>
        public string NovaEmpresaDescricao { get; set; }
    }
}
