/*
 * Reads the location and stage records of batches: one method returns a batch's records with the
 * names of its location levels and stage joined in, the other finds the latest start date across a
 * set of batches.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class LoteLocalizacaoRepository : Repository<LoteLocalizacao, int>, ILoteLocalizacaoRepository
    {
        public LoteLocalizacaoRepository(ISqlService sqlService)
            : base(sqlService)
        {
        }

        public Task<IEnumerable<LoteLocalizacaoDTO>> GetFullByLoteAsync(int idLote)
        {
            // LEFT JOINs keep a record even when one of its location or stage ids has no matching
            // row; that name column then comes back null.
            return Task.FromResult<IEnumerable<LoteLocalizacaoDTO>>(Connection.Query<LoteLocalizacaoDTO>(@"
                SELECT ll.*,
                    loc.Descricao AS Localizacao,
                    locSub.Descricao AS LocalizacaoSub,
                    locEsp.Descricao AS LocalizacaoEspecifica,
                    est.Descricao As Estagio                
                FROM lote_localizacao ll
                LEFT JOIN localizacao AS loc ON loc.Id=ll.IdLocalizacao
                LEFT JOIN localizacao_sub AS locSub ON locSub.Id=ll.IdSubLocalizacao
                LEFT JOIN localizacao_especifica AS locEsp ON locEsp.Id=ll.IdLocalizacaoEspecifica
                LEFT JOIN estagios AS est ON est.Id=ll.IdEstagio                
                WHERE 
                    ll.IdLote = ?", idLote));
        }

        /// <summary>
        /// Busca a maior data para obter o último estágio no lote.
        /// </summary>
        public Task<DateTime> ObterMaiorDataAtividadeLotes(string lotes)
        {
            // Empty pieces are skipped, so "5,,9" yields AND (  ll.IdLote = ? OR  ll.IdLote = ? )
            // with "5" and "9" bound; with no usable ids the filter stays empty and WHERE (1=1)
            // matches every row.
            string filtroStr = "";
            var parametros = new List<object>();
            var splitStrings = lotes.Split(',');
            foreach (var splitStr in splitStrings)
            {
                if (!string.IsNullOrEmpty(splitStr))
                {
                    if (!string.IsNullOrEmpty(filtroStr))
                        filtroStr += " OR ";
                    else
                        filtroStr = "AND ( ";

                    filtroStr += " ll.IdLote = ?";
                    parametros.Add(splitStr);
                }
            }
            if (!string.IsNullOrEmpty(filtroStr))
                filtroStr += " ) ";

            var result = Connection.Query<LoteLocalizacao>(
                string.Format(@"SELECT  *
                    FROM    lote_localizacao ll
                    WHERE   (1=1) {0}", filtroStr), parametros.ToArray());

            // The latest DataInicial among the matched rows is returned; with no rows the fixed
            // fallback date below is returned instead, so Max never runs on an empty set.
            if (result != null && result.Any())
                return Task.FromResult<DateTime>(result.Max(i => i.DataInicial));

            return Task.FromResult<DateTime>(new DateTime(1990, 01, 01));
        }
    }
}
