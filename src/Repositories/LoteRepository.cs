/*
 * Queries batches as LoteDTO rows that carry the names of their product, container, production
 * cycle, situation, status, current location levels and stage. Every lookup appends its own WHERE,
 * ordering or paging to one SELECT built in the constructor. The location search turns three
 * comma-separated id lists into parameter-bound OR groups and adds flags for activity, planting
 * and company; a shorter overload forwards with no company filter.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using Plugin.Settings;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class LoteRepository : Repository<Lote, int>, ILoteRepository
    {
        public readonly string _getFullQuery;
        public LoteRepository(ISqlService sqlService)
            : base(sqlService)
        {
            // INNER JOINs drop batches with no matching product, company, situation or production
            // cycle, and the company join selects no column, so it acts only as that filter. The
            // lote_localizacao join takes just the row with the latest DataInicial for each batch,
            // so the location and stage columns show the current placement, and being LEFT it
            // keeps batches with no such row.
            _getFullQuery =
           @"SELECT
                    l.*,            
                    p.Descricao AS Produto,
                    loc.Descricao AS Localizacao,
                    loc.Id AS LocalizacaoId,
                    locSub.Descricao AS LocalizacaoSub,
                    locSub.Id AS LocalizacaoSubId,
                    locEsp.Descricao AS LocalizacaoEspecifica,
                    locEsp.Id AS LocalizacaoEspecificaId,
                    r.Descricao AS Recipiente,
                    cp.Descricao AS CicloProdutivo,
                    est.Descricao As Estagio,
                    s.Descricao AS Situacao,
                    st.Descricao AS Status,
                    s.Producao AS SituacaoProducao,
                    s.Atividade AS SituacaoAtividade,
                    s.Color AS SituacaoColor
                FROM lotes AS l
                INNER JOIN produtos AS p ON p.Id=l.IdProduto
                INNER JOIN empresas AS e ON e.Id=l.Empresa
                INNER JOIN situacao AS s ON s.Id=l.IdSituacao
                INNER JOIN ciclos_produtivos AS cp ON cp.Id=l.IdCicloProdutivo
                LEFT JOIN status AS st ON st.Id=l.IdStatus
                LEFT JOIN produtos AS r ON r.Id=l.IdRecipiente
                LEFT JOIN lote_localizacao AS ll ON ll.Id =
                (SELECT ll2.Id FROM lote_localizacao ll2        
                            WHERE ll2.IdLote=l.Id
                            ORDER BY ll2.DataInicial Desc LIMIT 1 )
                LEFT JOIN localizacao AS loc ON loc.Id=ll.IdLocalizacao
                LEFT JOIN localizacao_sub AS locSub ON locSub.Id=ll.IdSubLocalizacao
                LEFT JOIN localizacao_especifica AS locEsp ON locEsp.Id=ll.IdLocalizacaoEspecifica
                LEFT JOIN estagios AS est ON est.Id=ll.IdEstagio";

        }

        /// <summary>
        /// Returns the first match, or null when no batch has that id.
        /// </summary>
        public Task<LoteDTO> GetFullByIdAsync(int id)
        {
            return Task.FromResult<LoteDTO>(Connection.Query<LoteDTO>(_getFullQuery + @"               
                WHERE
                    l.Id = ?", id).FirstOrDefault());
        }

        /// <summary>
        /// Unlike the id lookup, returns every batch with that number as a list.
        /// </summary>
        public Task<List<LoteDTO>> GetFullByNLoteAsync(string nlote)
        {
            return Task.FromResult<List<LoteDTO>>(Connection.Query<LoteDTO>(_getFullQuery + @"               
                WHERE
                    l.NrLote = ?", nlote));
        }

        public Task<IEnumerable<LoteDTO>> GetFullAllAsync()
        {
            return Task.FromResult<IEnumerable<LoteDTO>>(Connection.Query<LoteDTO>(_getFullQuery));
        }

        /// <summary>
        /// Filters on l.Empresa, the same column the company join uses.
        /// </summary>
        public Task<IEnumerable<LoteDTO>> GetFullAllAsync(int idEmpresa)
        {
            var query = _getFullQuery;
            query += @" WHERE l.Empresa=?";

            return Task.FromResult<IEnumerable<LoteDTO>>(Connection.Query<LoteDTO>(query, idEmpresa));
        }

        /// <summary>
        /// Keyset paging: rows after lastId come in Id order, at most top of them, so passing the
        /// last Id of one page fetches the next; top is written into the SQL text while lastId is
        /// bound. With top 50 and lastId 0 it returns the first 50 batches.
        /// </summary>
        public Task<IEnumerable<LoteDTO>> GetPagedAsync(int top, int lastId)
        {
            return Task.FromResult<IEnumerable<LoteDTO>>(
                Connection.Query<LoteDTO>(_getFullQuery + string.Format(@"               
                WHERE 
                    l.Id > ?
                ORDER BY l.Id
                LIMIT {0}", top), lastId));
        }

        /// <summary>
        /// Forwards a null company id, so this overload adds no company filter.
        /// </summary>
        public async Task<IEnumerable<LoteDTO>> GetFullByLocalizacaoAsync(bool somentePermiteAtividade,
                                                                            bool plantio,
                                                                            string localizacao,
                                                                            string localizacaoSub,
                                                                            string localizacaoEspecifica) =>
            await GetFullByLocalizacaoAsync(somentePermiteAtividade, plantio, localizacao, localizacaoSub, localizacaoEspecifica, null);

        public async Task<IEnumerable<LoteDTO>> GetFullByLocalizacaoAsync(bool somentePermiteAtividade,
                                                                            bool plantio,
                                                                            string localizacao,
                                                                            string localizacaoSub,
                                                                            string localizacaoEspecifica,
                                                                            int? idEmpresa)
        {
            // Planting mode replaces the activity filter: it clears somentePermiteAtividade, so
            // only the s.Id=0 condition is added.
            if (plantio)
                somentePermiteAtividade = false;
            var filtroStr = "";
            var filtroStrSub = "";
            var filtroStrEsp = "";
            var filtroStrEmpresa = "";
            // One list collects the values of all three groups in the order they are built,
            // location, sub-location, then specific location, matching the order of their
            // placeholders in the WHERE clause.
            var parametros = new List<object>();

            // Empty pieces are skipped, so an empty string adds no filter and "2,5" gives AND (
            // loc.Id = ? OR  loc.Id = ? ) with "2" and "5" bound; a null argument throws on Split.
            var splitStrings = localizacao.Split(',');
            foreach (var splitStr in splitStrings)
            {
                if (!string.IsNullOrEmpty(splitStr))
                {
                    if (!string.IsNullOrEmpty(filtroStr))
                        filtroStr += " OR ";
                    else
                        filtroStr = "AND ( ";

                    filtroStr += " loc.Id = ?";
                    parametros.Add(splitStr);
                }
            }
            if (!string.IsNullOrEmpty(filtroStr))
                filtroStr += " ) ";

            var splitStrings2 = localizacaoSub.Split(',');
            foreach (var splitStr in splitStrings2)
            {
                if (!string.IsNullOrEmpty(splitStr))
                {
                    if (!string.IsNullOrEmpty(filtroStrSub))
                        filtroStrSub += " OR ";
                    else
                        filtroStrSub = "AND ( ";

                    filtroStrSub += " locSub.Id = ?";
                    parametros.Add(splitStr);
                }
            }
            if (!string.IsNullOrEmpty(filtroStrSub))
                filtroStrSub += " ) ";

            var splitStrings3 = localizacaoEspecifica.Split(',');
            foreach (var splitStr in splitStrings3)
            {
                if (!string.IsNullOrEmpty(splitStr))
                {
                    if (!string.IsNullOrEmpty(filtroStrEsp))
                        filtroStrEsp += " OR ";
                    else
                        filtroStrEsp = "AND ( ";

                    filtroStrEsp += " locEsp.Id = ?";
                    parametros.Add(splitStr);
                }
            }
            if (!string.IsNullOrEmpty(filtroStrEsp))
                filtroStrEsp += " ) ";


            // The company id goes into the SQL text rather than the parameter list, so the
            // placeholders still line up with parametros.
            if (idEmpresa.HasValue)
                filtroStrEmpresa = $" AND l.Empresa = {idEmpresa}";


            // WHERE (1=1) lets every optional filter start with AND, and unused slots are empty
            // strings; awaiting the completed task only unwraps the result already computed.
            return await Task.FromResult<IEnumerable<LoteDTO>>(Connection.Query<LoteDTO>(
                string.Format(@"{0} 
                WHERE (1=1) {1} {2} {3} {4} {5} {6}
                ORDER BY l.Id, l.NrLote, l.PlantioSemana, p.Descricao",
                        _getFullQuery,
                        somentePermiteAtividade ? " AND s.Atividade=1 " : "",
                        plantio ? "AND s.Id=0 " : "",
                        filtroStr,
                        filtroStrSub,
                        filtroStrEsp,
                        filtroStrEmpresa), parametros.ToArray()));
        }
    }
}
