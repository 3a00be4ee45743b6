/*
 * Fetches specific-location rows by their parent sub-location, given either as one numeric id or
 * as a comma-separated list of ids.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class LocalizacaoEspecificaRepository : Repository<LocalizacaoEspecifica, int>, ILocalizacaoEspecificaRepository
    {
        public LocalizacaoEspecificaRepository(ISqlService sqlService)
            : base(sqlService)
        {
        }

        public Task<IEnumerable<LocalizacaoEspecifica>> GetFullByLocalizacaoSubAsync(int idLocalizacaoSub)
        {
            return Task.FromResult<IEnumerable<LocalizacaoEspecifica>>(Connection.Query<LocalizacaoEspecifica>(@"
                SELECT le.*
                FROM localizacao_especifica le
                WHERE 
                    le.IdSub= ?", idLocalizacaoSub));
        }

        /// <summary>
        /// Builds one OR term per comma-separated piece and binds that piece as its value, so "3,7"
        /// gives WHERE ( le.IdSub = ? OR  le.IdSub = ?) with "3" and "7". Pieces are neither
        /// trimmed nor skipped, so "3, 7" binds " 7" with its space, and a null argument throws on
        /// Split.
        /// </summary>
        public Task<IEnumerable<LocalizacaoEspecifica>> GetFullByLocalizacaoSubAsync(string idLocalizacaoSub)
        {
            var filtroStr = "";
            var parametros = new List<object>();
            var splitStrings = idLocalizacaoSub.Split(',');
            foreach (var splitStr in splitStrings)
            {
                // The separator goes in only once a term exists, so the condition never starts
                // with OR.
                if (!string.IsNullOrEmpty(filtroStr))
                    filtroStr += " OR ";
                filtroStr += " le.IdSub = ?";
                parametros.Add(splitStr);
            }


            return Task.FromResult<IEnumerable<LocalizacaoEspecifica>>(Connection.Query<LocalizacaoEspecifica>(
                string.Format(@"
                SELECT le.*
                FROM localizacao_especifica le
                WHERE ({0})", filtroStr), parametros.ToArray()));
        }
    }
}
