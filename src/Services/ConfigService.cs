using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using Plugin.Settings.Abstractions;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    /// <summary>
    /// Server configuration: the connection string behind a contract key, the connectivity test
    /// and the display settings that the sync stores.
    /// </summary>
    public class ConfigService : IConfigService
    {
        private readonly IApiService _apiService;
        private readonly ISettings _settings;

        public ConfigService(IApiService apiService, ISettings settings)
        {
            _apiService = apiService;
            _settings = settings;
        }

        /// <summary>
        /// Asks the subscription service for the connection string of the contract key. Only a
        /// valid, non-empty answer is stored, under the key that the API token reads, and only then
        /// is true returned.
        /// </summary>
        public async Task<bool> GetConnectionString(string contractKey)
        {
            var result = await _apiService.GetConnectionString(contractKey);

            if (result == null || !result.IsValid || string.IsNullOrEmpty(result.Result))
                return false;

            _settings.AddOrUpdateValue("Setttings_ConnectionString", result.Result);
            return true;
        }

        public Task<bool> TestConnectivity()
        {
            return _apiService.TestServerConnectivity();
        }

        public Task<string> GetConfigListaLoteDescricaoExibicao()
        {
            return _apiService.GetFromApi<string>("config/listalotedescricaoexibicao");
        }

        public Task<string> GetConfigListaPlanejamentoDescricaoExibicao()
        {
            return _apiService.GetFromApi<string>("config/listaplanejamentodescricaoexibicao");
        }

        public Task<SituacaoStatusEstoque> GetConfigSituacaoStatusEstoque()
        {
            return _apiService.GetFromApi<SituacaoStatusEstoque>("config/situacaostatusestoque");
        }
    }
}
