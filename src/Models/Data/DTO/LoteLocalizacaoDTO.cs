/*
 * Extends LoteLocalizacao with four text fields for location and stage; nothing here sets them.
 */
namespace FENLEVIA.App.Models.Data.DTO
{
   public class LoteLocalizacaoDTO : LoteLocalizacao
    {

        public string Localizacao { get; set; }

        public string LocalizacaoSub { get; set; }

        public string LocalizacaoEspecifica { get; set; }

        public string Estagio { get; set; }
    }
}
