/*
 * Repository for Situacao rows keyed by int; it adds nothing to the generic base operations.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Repositories
{
    public class SituacaoRepository : Repository<Situacao, int>, ISituacaoRepository
    {
        public SituacaoRepository(ISqlService sqlService) : base(sqlService)
        { }
    }
}
