/*
 * Handles production order rows in ordens_producao, where one order id (IdOC) can span several
 * rows. Header lookups group those rows back into one result per order with the company name
 * joined in, product lookups return the rows mapped to DTOs through AutoMapper, and a delete
 * removes all rows of the given orders.
 */
using AutoMapper;
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class OrdemProducaoRepository : Repository<OrdemProducaoProduto, string>, IOrdemProducaoRepository
    {
        public OrdemProducaoRepository(ISqlService sqlService)
            : base(sqlService)
        {
        }

        /// <summary>
        /// Grouping on the header columns folds an order's rows into one, and only those columns
        /// are selected. Results are sorted by delivery date, and the company name comes from a
        /// LEFT JOIN on Codigo, so it is null when no company matches.
        /// </summary>
        public Task<IEnumerable<OrdemProducaoDTO>> GetAllOrdemProducaoGroupedAsync(int empresa)
        {
            var sql = @" SELECT
                    op.IdOC,
                    op.Situacao,
                    op.Empresa,
                    e.Nome AS NomeEmpresa,
                    op.IdCliente,
                    op.IdVendedor,  
                    op.DataAbertura,
                    op.DataEntrega,
                    op.NomeCliente,
                    op.NomeVendedor,
                    op.CodigoRetornoIntegracao
                FROM ordens_producao AS op
                LEFT JOIN empresas e on e.Codigo=op.Empresa
                WHERE 
                    op.Empresa= ?
                GROUP BY 
                    op.IdOC,
                    op.Situacao,
                    op.Empresa,
                    op.IdCliente,
                    op.IdVendedor,  
                    op.DataAbertura,
                    op.DataEntrega,
                    op.NomeCliente,
                    op.NomeVendedor,
                    op.CodigoRetornoIntegracao
                ORDER BY op.DataEntrega, op.Id";

            return Task.FromResult<IEnumerable<OrdemProducaoDTO>>(Connection.Query<OrdemProducaoDTO>(sql, empresa));
        }

        /// <summary>
        /// Ids are joined into the IN list as text, so [12, 15] gives IN ( 12,15 ). The OR branch
        /// also admits rows that carry a non-null CodigoRetornoIntegracao matched through a
        /// subquery on the same table.
        /// </summary>
        public Task<IEnumerable<OrdemProducaoProdutoDTO>> GetAllAsyncByOrdemProducao(List<int> idsOrdemProducao)
        {
            var sql = string.Format(@" SELECT
                    op.*
                FROM ordens_producao AS op
                WHERE 
                    op.IdOC IN ( {0} )
                    OR (NOT op.CodigoRetornoIntegracao IS NULL AND op.IdOC IN (select opcvh.IdOC FROM ordens_producao opcvh WHERE NOT opcvh.CodigoRetornoIntegracao IS NULL AND opcvh.CodigoRetornoIntegracao = op.CodigoRetornoIntegracao))
                ORDER BY op.Id", string.Join(",", idsOrdemProducao.Select(i => i)));

            // Rows are read as entities and then turned into DTOs by the static AutoMapper Mapper,
            // which needs a map between the two types configured beforehand.
            return Task.FromResult<IEnumerable<OrdemProducaoProdutoDTO>>(Mapper.Map<IEnumerable<OrdemProducaoProduto>, IEnumerable<OrdemProducaoProdutoDTO>>(Connection.Query<OrdemProducaoProduto>(sql)));
        }

        /// <summary>
        /// Removes every row of each given order id; the ids are written into the IN list as text,
        /// as in the product lookup.
        /// </summary>
        public Task DeleteByIdOP(IEnumerable<int> idOP)
        {
            var sql = string.Format("DELETE FROM ordens_producao WHERE IdOC IN ( {0} )", string.Join(",", idOP.Select(i => i)));
            return Task.FromResult(Connection.Execute(sql));
        }

        /// <summary>
        /// Same grouped header query as the company listing, narrowed to one order id; arguments
        /// bind in placeholder order, IdOC first and company second, and the first group or null is
        /// returned.
        /// </summary>
        public Task<OrdemProducaoDTO> GetById(int empresa, int idop)
        {
            var sql = @" SELECT
                    op.IdOC,
                    op.Situacao,
                    op.Empresa,
                    e.Nome AS NomeEmpresa,
                    op.IdCliente,
                    op.IdVendedor,  
                    op.DataAbertura,
                    op.DataEntrega,
                    op.NomeCliente,
                    op.NomeVendedor,
                    op.CodigoRetornoIntegracao
                FROM ordens_producao AS op
                LEFT JOIN empresas e on e.Codigo=op.Empresa
                WHERE 
                    op.IdOC= ?
                    AND op.Empresa= ?
                GROUP BY 
                    op.IdOC,
                    op.Situacao,
                    op.Empresa,
                    op.IdCliente,
                    op.IdVendedor,  
                    op.DataAbertura,
                    op.DataEntrega,
                    op.NomeCliente,
                    op.NomeVendedor,
                    op.CodigoRetornoIntegracao
                ORDER BY op.DataEntrega, op.Id";

            var result = Connection.Query<OrdemProducaoDTO>(sql, idop, empresa);
            return Task.FromResult<OrdemProducaoDTO>(result?.FirstOrDefault());
        }

        /// <summary>
        /// Finds an order header within the company by CodigoRetornoIntegracao instead of id,
        /// returning the first group or null.
        /// </summary>
        public Task<OrdemProducaoDTO> GetByCodigoPedidoCVH(int empresa, string codigo)
        {
            var sql = @" SELECT
                    op.IdOC,
                    op.Situacao,
                    op.Empresa,
                    e.Nome AS NomeEmpresa,
                    op.IdCliente,
                    op.IdVendedor,  
                    op.DataAbertura,
                    op.DataEntrega,
                    op.NomeCliente,
                    op.NomeVendedor,
                    op.CodigoRetornoIntegracao
                FROM ordens_producao AS op
                LEFT JOIN empresas e on e.Codigo=op.Empresa
                WHERE 
                    op.CodigoRetornoIntegracao= ?
                    AND op.Empresa= ?
                GROUP BY 
                    op.IdOC,
                    op.Situacao,
                    op.Empresa,
                    op.IdCliente,
                    op.IdVendedor,  
                    op.DataAbertura,
                    op.DataEntrega,
                    op.NomeCliente,
                    op.NomeVendedor,
                    op.CodigoRetornoIntegracao
                ORDER BY op.DataEntrega, op.Id";

            var result = Connection.Query<OrdemProducaoDTO>(sql, codigo, empresa);
            return Task.FromResult<OrdemProducaoDTO>(result?.FirstOrDefault());
        }
    }
}
