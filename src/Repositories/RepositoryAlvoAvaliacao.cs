/*
 * Repository for AlvoAvaliacao rows keyed by int, adding one query that lists the evaluations
 * belonging to a given Alvo.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class RepositoryAlvoAvaliacao : Repository<AlvoAvaliacao, int>, IAlvoAvaliacaoRepository
    {
        public RepositoryAlvoAvaliacao(ISqlService sqlService) : base(sqlService)
        { }

        public Task<IEnumerable<AlvoAvaliacao>> GetAllByAlvoAsync(int idAlvo)
        {
            // The id is bound as a parameter, and an id with no evaluations yields an empty
            // sequence.
            return Task.FromResult<IEnumerable<AlvoAvaliacao>>(Connection.Query<AlvoAvaliacao>(
                $@"
                SELECT
                    a.*
                FROM alvos_avaliacoes AS a
                WHERE
                    a.IdAlvo = ?", idAlvo));
        }
    }
}
