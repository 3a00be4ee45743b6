/*
 * Returns the lots used in an activity entry. Each row has the lot's number plus the description
 * and id of the product that lot belongs to.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class AtividadeLancamentoLoteRepository : Repository<AtividadeLancamentoLote, string>, IAtividadeLancamentoLoteRepository
    {
        public AtividadeLancamentoLoteRepository(ISqlService sqlService) : base(sqlService)
        {
        }

        /// <summary>
        /// Chains two inner joins, from the link to lotes and from lotes to produtos. A link is
        /// dropped if either its lot or that lot's product is missing, and IdProduto is taken from
        /// the produtos row.
        /// </summary>
        public Task<IEnumerable<AtividadeLancamentoLoteDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento) =>
            Task.FromResult(Connection.Query<AtividadeLancamentoLoteDTO>(@"
                SELECT all1.*,
                l.NrLote,
                p.Descricao AS Produto,
                p.Id AS IdProduto
                FROM atividade_lancamento_lotes all1
                INNER JOIN lotes AS l ON l.Id=all1.IdLote
                INNER JOIN produtos AS p ON p.Id=l.IdProduto
                WHERE 
                    all1.IdAtividadeLancamento = ?", idAtividadeLancamento) as IEnumerable<AtividadeLancamentoLoteDTO>);
    }
}
