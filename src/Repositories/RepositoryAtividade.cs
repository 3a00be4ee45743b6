/*
 * Repository for Atividade rows keyed by int, adding a lookup of the activities whose
 * AtividadePadrao equals a given enum value.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class RepositoryAtividade : Repository<Atividade, int>, IAtividadeRepository
    {
        public RepositoryAtividade(ISqlService sqlService) : base(sqlService)
        { }

        public Task<IEnumerable<Atividade>> GetAllByAtividadePadraoAsync(Enums.AtividadePadrao atividadePadrao)
        {
            // The enum is cast to int before binding, so the column is compared against its
            // integer value.
            return Task.FromResult<IEnumerable<Atividade>>(Connection.Query<Atividade>(
                $@"
                SELECT
                    a.*
                FROM atividades AS a
                WHERE
                    a.AtividadePadrao = ?", (int)atividadePadrao));
        }
    }
}
