/*
 * Configuration queries: the contract-key lookup and the connectivity test report a bool, and the
 * others return display setting strings or a SituacaoStatusEstoque.
 */
using FENLEVIA.App.Models.Data;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IConfigService
    {
        Task<bool> GetConnectionString(string contractKey);
        Task<bool> TestConnectivity();
        Task<string> GetConfigListaLoteDescricaoExibicao();
        Task<string> GetConfigListaPlanejamentoDescricaoExibicao();
        Task<SituacaoStatusEstoque> GetConfigSituacaoStatusEstoque();
    }
}
