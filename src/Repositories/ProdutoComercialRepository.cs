/*
 * Adds to the generic repository a delete by id and a lookup of the commercial products belonging
 * to a given product's commercial product group.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using FENLEVIA.App.Models.Data.DTO;

namespace FENLEVIA.App.Repositories
{
    public class ProdutoComercialRepository : Repository<ProdutoComercial, int>, IProdutoComercialRepository
    {
        public ProdutoComercialRepository(ISqlService sqlService) : base(sqlService)
        { }

        public Task DeleteById(int id)
        {
            // The DELETE runs through Query, and the returned list is wrapped in a completed task
            // without being otherwise used.
            return Task.FromResult(Connection.Query<ProdutoComercial>("DELETE FROM produtos_comercial WHERE Id = ?", id));
        }

        public Task<IEnumerable<ProdutoComercial>> GetByProdutoId(int idProduto)
        {
            // Matches on the group id: produtos_comercial rows whose IdGrupoDeProdutoComercial
            // equals the Planti_IdGrupoProdutoComercial of the product with that id.
            return Task.FromResult<IEnumerable<ProdutoComercial>>(Connection.Query<ProdutoComercial>(
                $@"
                SELECT pc.*
                FROM produtos_comercial pc
                INNER JOIN produtos AS p ON pc.IdGrupoDeProdutoComercial=p.Planti_IdGrupoProdutoComercial
                WHERE 
                    p.Id = ?", idProduto));
        }
    }
}
