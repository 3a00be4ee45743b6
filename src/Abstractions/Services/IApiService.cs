/*
 * Remote API contract that covers connection string lookup, generic and typed GET and POST calls,
 * connectivity testing, uploads and image prediction.
 */
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IApiService
    {
        Task<CommandResult<string>> GetConnectionString(string contractKey);
        /// <summary>
        /// top and pages are optional and default to null.
        /// </summary>
        Task<IEnumerable<T>> GetListFromApi<T>(string url, int? top = null, int? pages = null);
        Task<bool> TestServerConnectivity();
        /// <summary>
        /// Wraps the result in a CommandResult, while GetFromApi returns T directly.
        /// </summary>
        Task<CommandResult<T>> CallApiGet<T>(string url, string data);
        Task<T> GetFromApi<T>(string url);


        /// <summary>
        /// Each send takes its target URL as an argument instead of using a fixed one.
        /// </summary>
        Task<CommandResult<IEnumerable<int>>> SendAtividadeLancamentos(IEnumerable<AtividadeLancamentoDTO> list, string apiCacheUrlPostAtividades);
        Task<CommandResult<IEnumerable<LoteHistorico>>> SendHistoricoLote(IEnumerable<LoteHistorico> list, string apiCacheUrlPostHistorico);

        /// <summary>
        /// Posts a sequence of T to the given URL, and its result is wrapped in a CommandResult.
        /// </summary>
        Task<CommandResult<IEnumerable<T>>> Post<T>(string apiUrl, IEnumerable<T> list);

        /// <summary>
        /// Faz chamada na API Customvision para realizar analise das pragas capturas pela camera
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        Task<CommandResult<CustomVision>> MakePredictionRequestAsync(string imagePath);
    }
}
