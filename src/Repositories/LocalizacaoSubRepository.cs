/*
 * Fetches sub-location rows that belong to one or more parent locations given as a comma-separated
 * string.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class LocalizacaoSubRepository : Repository<LocalizacaoSub, int>, ILocalizacaoSubRepository
    {
        public LocalizacaoSubRepository(ISqlService sqlService)
            : base(sqlService)
        {
        }

        /// <summary>
        /// Each comma-separated piece becomes an OR'd ls.IdLocalizacao = ? term with that piece
        /// bound as its value, so "A,B" matches rows of either location; pieces are not trimmed or
        /// skipped, and a null argument throws on Split.
        /// </summary>
        public Task<IEnumerable<LocalizacaoSub>> GetFullByLocalizacaoAsync(string localizacao)
        {
            var filtroStr = "";
            var parametros = new List<object>();
            var splitStrings = localizacao.Split(',');
            foreach (var splitStr in splitStrings)
            {
                if (!string.IsNullOrEmpty(filtroStr))
                    filtroStr += " OR ";
                filtroStr += " ls.IdLocalizacao = ?";
                parametros.Add(splitStr);
            }


            return Task.FromResult<IEnumerable<LocalizacaoSub>>(Connection.Query<LocalizacaoSub>(
                string.Format(@"
                SELECT ls.*
                FROM localizacao_sub ls
                WHERE ({0})", filtroStr), parametros.ToArray()));
        }
    }
}
