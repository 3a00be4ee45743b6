/*
 * Requisicao service keyed by int; joins three base contracts, adds nothing.
 */
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IRequisicaoService : IBaseService<Requisicao, int>, IGetAllBaseService<Requisicao>, IApiServiceGet<Requisicao>
    {
    }
}
