/*
 * Returns the custom-column values recorded for one activity entry. Each value is joined with its
 * column definition (name, alias, column type and table type) from colunas_personalizadas.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class AtividadeLancamentoColunaPersonalizadaRepository : Repository<AtividadeLancamentoColunasPersonalizadas, string>, IAtividadeLancamentoColunasPersonalizadasRepository
    {
        public AtividadeLancamentoColunaPersonalizadaRepository(ISqlService sqlService) : base(sqlService)
        {
        }

        /// <summary>
        /// Both placeholders bind by position: idAtividadeLancamento goes to
        /// alc.IdAtividadeLancamento, then idAtividade to c.IdAtividade. Values whose column is
        /// defined for another activity are therefore excluded, even when stored against this
        /// entry.
        /// </summary>
        public Task<IEnumerable<AtividadeLancamentoColunasPersonalizadasDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento, int idAtividade) =>
            Task.FromResult(Connection.Query<AtividadeLancamentoColunasPersonalizadasDTO>(@"SELECT alc.*,
                c.NomeColuna,
                c.AliasColuna,
                c.TipoColuna,
                c.TipoTabela
                FROM atividade_lancamento_colunas_personalizadas alc
                INNER JOIN colunas_personalizadas AS c ON c.IdColuna=alc.IdColuna
                WHERE 
                    alc.IdAtividadeLancamento = ? AND c.IdAtividade=?", idAtividadeLancamento, idAtividade) as IEnumerable<AtividadeLancamentoColunasPersonalizadasDTO>);
    }
}
