/*
 * Extends the launch location with five text fields: Localizacao, LocalizacaoSub,
 * LocalizacaoEspecifica, Estagio and CicloProdutivo. Nothing here sets them.
 */
using Unity.Injection;

namespace FENLEVIA.App.Models.Data.DTO
{
    public class AtividadeLancamentoLocalizacaoDTO : AtividadeLancamentoLocalizacao
    {

        public string Localizacao { get; set; }

        public string LocalizacaoSub { get; set; }

        public string LocalizacaoEspecifica { get; set; }

        public string Estagio { get; set; }

        public string CicloProdutivo { get; set; }
    }
}
