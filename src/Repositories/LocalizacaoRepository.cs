/*
 * Gives the localizacao table, keyed by string, only the shared operations of the generic base
 * repository.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Repositories
{
    public class LocalizacaoRepository : Repository<Localizacao, string>, ILocalizacaoRepository
    {
        public LocalizacaoRepository(ISqlService sqlService)
            : base(sqlService)
        {
        }
    }
}
