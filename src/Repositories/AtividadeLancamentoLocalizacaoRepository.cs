/*
 * Fetches the single location record of an activity entry. It turns the location, sub-location,
 * specific location and stage ids into their descriptions. The returned DTO is never null, so
 * callers can read its fields without a null check.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class AtividadeLancamentoLocalizacaoRepository : Repository<AtividadeLancamentoLocalizacao, string>, IAtividadeLancamentoLocalizacaoRepository
    {
        public AtividadeLancamentoLocalizacaoRepository(ISqlService sqlService) : base(sqlService)
        {
        }

        /// <summary>
        /// The LEFT JOINs keep the row when any referenced id is null or unmatched, leaving that
        /// description null. Only the first row is used; when there is no row, a fresh empty DTO is
        /// returned instead of null.
        /// </summary>
        public Task<AtividadeLancamentoLocalizacaoDTO> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento) =>
            Task.FromResult(Connection.Query<AtividadeLancamentoLocalizacaoDTO>(@"SELECT all1.*,
                    loc.Descricao AS Localizacao,
                    locSub.Descricao AS LocalizacaoSub,
                    locEsp.Descricao AS LocalizacaoEspecifica,
                    est.Descricao As Estagio                       
                FROM atividade_lancamento_localizacoes AS all1
                LEFT JOIN localizacao AS loc ON loc.Id=all1.IdLocalizacao
                LEFT JOIN localizacao_sub AS locSub ON locSub.Id=all1.IdLocalizacaoSub
                LEFT JOIN localizacao_especifica AS locEsp ON locEsp.Id=all1.IdLocalizacaoEspecifica
                LEFT JOIN ciclos_produtivos AS cp ON cp.Id=all1.IdCicloProdutivo
                LEFT JOIN estagios AS est ON est.Id=all1.IdEstagio                
                WHERE 
                    all1.IdAtividadeLancamento = ?", idAtividadeLancamento).FirstOrDefault() ?? new AtividadeLancamentoLocalizacaoDTO() );
    }
}
