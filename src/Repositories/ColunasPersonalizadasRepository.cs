/*
 * Reads the custom column definitions that belong to one activity.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class ColunasPersonalizadasRepository : Repository<ColunasPersonalizadas, string>, IColunasPersonalizadasRepository
    {
        public ColunasPersonalizadasRepository(ISqlService sqlService) : base(sqlService)
        {
        }

        /// <summary>
        /// Filters colunas_personalizadas on its integer IdAtividade without any join. An activity
        /// with no columns yields an empty list, which is computed before the completed task is
        /// returned.
        /// </summary>
        public Task<IEnumerable<ColunasPersonalizadas>> GetAllByIdAtividadeAsync(int idAtividade) =>
            Task.FromResult(Connection.Query<ColunasPersonalizadas>(@"SELECT
                c.*
                FROM colunas_personalizadas AS c
                WHERE 
                    c.IdAtividade = ?", idAtividade) as IEnumerable<ColunasPersonalizadas>);
    }
}
