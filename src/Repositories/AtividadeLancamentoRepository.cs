/*
 * Queries and updates activity entries in the local SQLite store. A base SELECT built in the
 * constructor joins each entry to its activity and to lookup tables, and most read methods append
 * their own WHERE clause to it. IdJob is shared state: UpdateIdJob sets or clears it,
 * CheckSyncPendingAtividadeLancamentoOnlineAsync counts rows that hold it, and two list methods
 * can filter on it. The lot-based methods turn a comma-separated id string into a bound OR list.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class AtividadeLancamentoRepository : Repository<AtividadeLancamento, string>, IAtividadeLancamentoRepository
    {
        /// <summary>
        /// The base SELECT has no WHERE, ORDER or LIMIT, so any appended text must start with
        /// WHERE. It is assigned only in the constructor.
        /// </summary>
        public readonly string _getFullQuery;
        public AtividadeLancamentoRepository(ISqlService sqlService) : base(sqlService)
        {
            // empresas is joined twice, once for Empresa and once for NovaEmpresa. Every join
            // except atividades is LEFT, so unmatched references give null descriptions, while an
            // entry without its activity row is dropped.
            _getFullQuery = $@" SELECT
                    al.*,
                    a.Descricao AS Atividade,
                    alvos.Descricao AS Alvo,
                    alvos_avaliacoes.Descricao AS Avaliacao,
                    e.Nome AS NomeEmpresa,
                    dm.Descricao AS DescarteMotivo,
                    ne.Nome AS NovaEmpresaDescricao
                FROM atividade_lancamentos AS al
                INNER JOIN atividades AS a ON a.Id=al.IdAtividade
                LEFT JOIN empresas AS e ON e.Id=al.Empresa
                LEFT JOIN descarte_motivos AS dm ON dm.Id=al.IdDescarteMotivo
                LEFT JOIN alvos ON alvos.Id=al.IdAlvo
                LEFT JOIN alvos_avaliacoes  ON alvos_avaliacoes.Id=al.IdAlvoAvaliacao
                LEFT JOIN empresas AS ne ON ne.Id=al.NovaEmpresa";
        }

        /// <summary>
        /// The task holds null when no entry has this id.
        /// </summary>
        public Task<AtividadeLancamentoDTO> GetFullByIdAsync(string id)
        {
            return Task.FromResult(Connection.Query<AtividadeLancamentoDTO>(this._getFullQuery + $@"               
                WHERE
                    al.Id = ?", id).FirstOrDefault());
        }

        /// <summary>
        /// Without the flag, the base query runs unfiltered and deleted entries are included. With
        /// the flag, only entries that hold an IdJob are returned.
        /// </summary>
        public Task<IEnumerable<AtividadeLancamentoDTO>> GetFullAllAsync(bool onlyHasIdJob = false)
        {
            string sql = _getFullQuery;
            if (onlyHasIdJob)
            {
                sql = _getFullQuery + $" WHERE NOT al.IdJob IS NULL ";
            }
            return Task.FromResult(Connection.Query<AtividadeLancamentoDTO>(sql) as IEnumerable<AtividadeLancamentoDTO>);
        }

        /// <summary>
        /// Keeps non-deleted entries that are no longer in progress and whose
        /// LancamentoPlanejamento equals planejamento, ordered by id. With onlyIsSyncOnline, the
        /// inserted fragment also requires IdJob; its surrounding spaces keep it apart from ORDER
        /// BY.
        /// </summary>
        public Task<IEnumerable<AtividadeLancamentoListItemDTO>> GetAllFinishedAsync(bool planejamento = false, bool onlyIsSyncOnline = false) =>
            Task.FromResult(Connection.Query<AtividadeLancamentoListItemDTO>(this._getFullQuery + $@"               
                WHERE al.Deleted IS NULL
                    AND al.EmAndamento = 0
                    AND al.LancamentoPlanejamento =? {(onlyIsSyncOnline ? " AND NOT al.IdJob IS NULL " : "" )}ORDER BY al.Id", planejamento) as IEnumerable<AtividadeLancamentoListItemDTO>);


        /// <summary>
        /// Returns true when another entry of the same standard activity shares any of the given
        /// lots. The enum is written into the SQL as its integer value, and idLancamento is
        /// excluded in memory after the query. If lotes holds no non-empty id, no lot filter is
        /// added, so any other entry of that activity counts.
        /// </summary>
        public Task<bool> VerificaJaExisteAtividade(string lotes, string idLancamento, AtividadePadrao atividadePadrao)
        {
            string sqlOR = "";
            List<object> parametros = new List<object>();
            string[] aLotes = lotes.Split(',');
            foreach (string lote in aLotes)
            {
                if (!string.IsNullOrEmpty(lote))
                {
                    // Example: "7,,9" builds "AND (  all1.IdLote = ? OR  all1.IdLote = ? ) " with
                    // arguments 7 and 9. Empty pieces are skipped, which keeps the number of
                    // placeholders equal to the number of arguments.
                    if (!string.IsNullOrEmpty(sqlOR)) { sqlOR += " OR "; } else { sqlOR = "AND ( "; };
                    sqlOR += " all1.IdLote = ?";
                    parametros.Add(lote);
                }
            }
            if (!string.IsNullOrEmpty(sqlOR))
            { sqlOR += " ) "; };


           return Task.FromResult(Connection.Query<AtividadeLancamento>(string.Format(@"SELECT  al1.*
                    FROM    atividade_lancamentos al1
                    INNER JOIN atividades AS a ON a.Id=al1.IdAtividade
                    INNER JOIN atividade_lancamento_lotes all1 on all1.IdAtividadeLancamento=al1.Id
                    WHERE   a.AtividadePadrao={0}  {1}", Convert.ToInt32(atividadePadrao), sqlOR), parametros.ToArray()).Where(i => i.Id != idLancamento).Any());
        }

        /// <summary>
        /// Lists the entries linked to any of the given lots; the 1=1 lets the optional AND clause
        /// follow. There is no DISTINCT, so an entry matching two lots appears twice. With no lot
        /// ids, every entry that has a lot link is returned, once per link.
        /// </summary>
        public Task<IEnumerable<AtividadeLancamentoDTO>> GetByLotes(string lotes)
        {
            string sqlOR = "";
            List<object> parametros = new List<object>();
            string[] aLotes = lotes.Split(',');
            foreach (string lote in aLotes)
            {
                if (!string.IsNullOrEmpty(lote))
                {
                    if (!string.IsNullOrEmpty(sqlOR)) { sqlOR += " OR "; } else { sqlOR = "AND ( "; };
                    sqlOR += " all1.IdLote = ?";
                    parametros.Add(lote);
                }

            }
            if (!string.IsNullOrEmpty(sqlOR))
            { sqlOR += " ) "; };

            return Task.FromResult(Connection.Query<AtividadeLancamentoDTO>(string.Format(@"SELECT  al1.*
                    FROM    atividade_lancamentos al1
                    INNER JOIN atividade_lancamento_lotes all1 on all1.IdAtividadeLancamento=al1.Id
                    WHERE  1=1 {0}", sqlOR), parametros.ToArray()) as IEnumerable<AtividadeLancamentoDTO>);
        }

        /// <summary>
        /// Passing null clears IdJob. The first placeholder binds idJob and the second binds the
        /// entry id.
        /// </summary>
        public void UpdateIdJob(string idAtividade, int? idJob)
        {
            string sqlUpdate = "UPDATE atividade_lancamentos SET IdJob=? WHERE Id=?";
            Connection.Execute(sqlUpdate, idJob, idAtividade);
        }

        /// <summary>
        /// Returns true when at least one entry still holds an IdJob.
        /// </summary>
        public Task<bool> CheckSyncPendingAtividadeLancamentoOnlineAsync()
        {
            string sql = "select count(id) from atividade_lancamentos where not IdJob IS NULL";
            return Task.FromResult(Connection.ExecuteScalar<int>(sql) > 0);
        }

        /// <summary>
        /// Uses keyset paging: it returns up to top non-deleted entries whose id is above lastId,
        /// so passing the last id of one page fetches the next. top is written directly into the
        /// SQL rather than bound.
        /// </summary>
        public Task<IEnumerable<AtividadeLancamentoDTO>> GetPagedAsync(int top, int lastId) =>
           Task.FromResult(Connection.Query<AtividadeLancamentoDTO>(this._getFullQuery + $@"               
                WHERE al.Deleted IS NULL
                    AND al.Id > ?
                ORDER BY al.Id
                LIMIT {top}", lastId) as IEnumerable<AtividadeLancamentoDTO>);

        /// <summary>
        /// Returns the latest DataInicial among other entries that share any of the given lots, or
        /// 1 January 1990 when there are none. idLancamento is the first argument because its
        /// placeholder comes before the lot clause.
        /// </summary>
        public Task<DateTime> ObterMaiorDataAtividadeLotes(string lotes, string idLancamento)
        {
            string sqlOR = "";
            List<object> parametros = new List<object> { idLancamento ?? "" };
            string[] aLotes = lotes.Split(',');
            foreach (string lote in aLotes)
            {
                if (!string.IsNullOrEmpty(lote))
                {
                    if (!string.IsNullOrEmpty(sqlOR)) { sqlOR += " OR "; } else { sqlOR = "AND ( "; };
                    sqlOR += " all1.IdLote = ?";
                    parametros.Add(lote);
                }
            }
            if (!string.IsNullOrEmpty(sqlOR))
            { sqlOR += " ) "; };

            List<AtividadeLancamento> lstLancamentosLote = Connection.Query<AtividadeLancamento>(string.Format(@"SELECT  al1.*
                    FROM    atividade_lancamentos al1
                    INNER JOIN atividade_lancamento_lotes all1 on all1.IdAtividadeLancamento=al1.Id
                    WHERE   al1.Id != ? {0}", sqlOR), parametros.ToArray());
            if (lstLancamentosLote != null && lstLancamentosLote.Any())
            {
                return Task.FromResult(lstLancamentosLote.Max(i => i.DataInicial));
            }

            return Task.FromResult(new DateTime(1990, 1, 1));
        }
    }
}
