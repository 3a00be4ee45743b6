/*
 * Declares int-keyed Atividade CRUD, listing and API retrieval, plus a lookup filtered by an
 * AtividadePadrao value; the alias binds Atividade to the data model.
 */
using FENLEVIA.App.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;
using Atividade = FENLEVIA.App.Models.Data.Atividade;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAtividadeService : IBaseService<Atividade, int>, IGetAllBaseService<Atividade>, IApiServiceGet<Atividade>
    {
        Task<IEnumerable<Atividade>> GetAllByAtividadePadraoAsync(AtividadePadrao atividadePadrao);
    }
}
