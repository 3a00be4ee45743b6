/*
 * Extends a custom-column value for a launch with the column's name, alias, field type and table
 * type, and adds an extension method that builds it from a base record.
 */
using FENLEVIA.App.Enums;

namespace FENLEVIA.App.Models.Data.DTO
{
    public class AtividadeLancamentoColunasPersonalizadasDTO : AtividadeLancamentoColunasPersonalizadas
    {
        public string NomeColuna { get; set; }
        public string AliasColuna { get; set; }
        public TipoCampoColunaPersonalizada TipoColuna { get; set; }
        public TipoTabelaColunaPersonalizada TipoTabela { get; set; }
    }

    public static class AtividadeLancamentoColunasPersonalizadasDTOHelper
    {
        public static AtividadeLancamentoColunasPersonalizadasDTO Map(this AtividadeLancamentoColunasPersonalizadas o)
        {
            // Only the four stored fields are copied; the two strings stay null and both enums
            // keep their zero value until set.
            return new AtividadeLancamentoColunasPersonalizadasDTO
            {
                Id = o.Id,
                IdColuna = o.IdColuna,
                IdAtividadeLancamento = o.IdAtividadeLancamento,
                Valor = o.Valor
            };
        }
    }
}
