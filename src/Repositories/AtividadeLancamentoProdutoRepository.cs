/*
 * Lists the products recorded against an activity entry, adding each product's description to the
 * link row as DescricaoProduto.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class AtividadeLancamentoProdutoRepository : Repository<AtividadeLancamentoProduto, string>, IAtividadeLancamentoProdutoRepository
    {
        public AtividadeLancamentoProdutoRepository(ISqlService sqlService) : base(sqlService)
        {
        }

        /// <summary>
        /// Runs synchronously, then wraps the list in a completed task. Links whose product id has
        /// no produtos row are left out by the inner join.
        /// </summary>
        public Task<IEnumerable<AtividadeLancamentoProdutoDTO>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento) =>
            Task.FromResult(Connection.Query<AtividadeLancamentoProdutoDTO>(@"
                SELECT alp.*,
                p.Descricao AS DescricaoProduto
                FROM atividade_lancamento_produtos alp
                INNER JOIN produtos AS p ON p.Id=alp.IdProduto
                WHERE 
                    alp.IdAtividadeLancamento = ?",idAtividadeLancamento) as IEnumerable<AtividadeLancamentoProdutoDTO>);
    }
}
