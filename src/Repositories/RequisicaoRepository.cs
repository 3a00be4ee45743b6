/*
 * Repository for Requisicao rows keyed by int; it adds nothing to the generic base operations.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Repositories
{
    public class RequisicaoRepository : Repository<Requisicao, int>, IRequisicaoRepository
    {
        public RequisicaoRepository(ISqlService sqlService) : base(sqlService)
        { }
    }
}
