/*
 * Wraps the app's server calls on top of BaseApi.CallAsync. Each server method reads the host from
 * settings, builds an absolute URL, attaches a Base64 token made from stored settings, and passes
 * the HTTP verb, an optional body and a timeout in seconds. Results come back as CommandResult
 * values, which GetFromApi and GetListFromApi unwrap, throwing on failure. The upload methods
 * first post each image of each item through SendImagem and store the returned id on the image,
 * then post the whole list. One method instead sends an image straight to a Custom Vision
 * prediction endpoint with HttpClient.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using static System.Convert;
using System.IO;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using FENLEVIA.App.Abstractions.Services;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace FENLEVIA.App.Services.API
{
    public class ApiService : BaseApi, IApiService
    {
        private readonly ISettings _settings;
        public ApiService(ISettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Most methods overwrite this from "Setttings_Host" before building their URL, so a value
        /// assigned from outside lasts only until the next call.
        /// </summary>
        public string BaseUrl { get; set; }

        public async Task<CommandResult<string>> GetConnectionString(string contractKey)
        {
            // Targets a fixed host and sends no token, because it runs before a connection string
            // and contract key are stored. A null contractKey is sent as an empty value, and the
            // key is URL-escaped so characters such as '&' cannot split the query.
            var url = string.Concat("https://subscriptions-cache.example", "/", "api/subscriptions/getconnstringbycontractkey", string.Format("?chaveValidacaoChamada={0}&contractKey={1}", "<validation-key>", Uri.EscapeDataString(contractKey ?? string.Empty)));
            var commandResult = await CallAsync<string>(url, null, null, RestSharp.Method.GET, 120);
            return commandResult;
        }

        public async Task<T> GetFromApi<T>(string url)
        {
            // The host is re-read on every call, so a changed setting takes effect on the next
            // request.
            BaseUrl = _settings.GetValueOrDefault("Setttings_Host", string.Empty);
            var fullpath = string.Format("{0}/{1}", BaseUrl, url);

            var commandResult = await CallAsync<T>(fullpath, GetToken(), null, RestSharp.Method.GET, 600);

            // The first error becomes the exception message; with an empty Errors list that
            // message is null.
            if (!commandResult.IsValid)
            {
                throw new Exception(commandResult.Errors.FirstOrDefault());
            }

            return await Task.FromResult(commandResult.Result);
        }

        public async Task<IEnumerable<T>> GetListFromApi<T>(string url, int? top = default, int? page = default)
        {
            BaseUrl = _settings.GetValueOrDefault("Setttings_Host", string.Empty);
            // Paging is appended only when both values are given, e.g. top=50 and page=2 give
            // "host/url?top=50&page=2"; if either is null, the bare path is used.
            var fullpath = string.Format("{0}/{1}", BaseUrl, url) + string.Format("{0}", top == null || page == null ? "" : $"?top={top}&page={page}");

            var commandResult = await CallAsync<IEnumerable<T>>(fullpath, GetToken(), null, RestSharp.Method.GET, 600);

            if (!commandResult.IsValid)
            {
                throw new Exception(commandResult.Errors.FirstOrDefault());
            }

            return await Task.FromResult(commandResult.Result);
        }

        public async Task<bool> TestServerConnectivity()
        {
            BaseUrl = _settings.GetValueOrDefault("Setttings_Host", string.Empty);
            var url = string.Concat(BaseUrl, "/", "ping");

            // Uses a short 30-second timeout so an unreachable server is reported quickly.
            var commandResult = await CallAsync<string>(url, GetToken(), null, RestSharp.Method.GET, 30);

            // Reachable only when the call succeeded and the body is exactly "pong".
            return await Task.FromResult(commandResult != null && commandResult.IsValid && commandResult.Result.Equals("pong"));
        }

        public async Task<CommandResult<IEnumerable<int>>> SendAtividadeLancamentos(IEnumerable<AtividadeLancamentoDTO> list, string url)
        {
            // Images are uploaded one by one, before the list, so that each one carries its server
            // id when the list is posted.
            foreach (var item in list)
            {
                foreach (var imagem in item.Images)
                {
                    var result = await SendImagem(imagem, "imagens/post");

                    // Stops at the first failed upload and posts nothing. Images uploaded before
                    // it keep their assigned ids.
                    if (!result.IsValid)
                    {
                        return new CommandResult<IEnumerable<int>>(result.Errors);
                    }

                    imagem.IdHangFire = result.Result;
                }
            }

            BaseUrl = _settings.GetValueOrDefault("Setttings_Host", string.Empty);
            var fullpath = BaseUrl + "/" + url;

            return await Task.FromResult(await CallAsync<IEnumerable<int>>(fullpath, GetToken(), list, RestSharp.Method.POST, 720));
        }

        /// <summary>
        /// Joins the connection string and contract key, plus the subscription id only when it is
        /// non-empty, with "|mp|" separators, then Base64-encodes the UTF-8 bytes. For example,
        /// connection "A", key "B" and id "7" make text ending "|mp|A|mp|B|mp|7"; with no id the
        /// text ends at "|mp|B".
        /// </summary>
        private string GetToken()
        {
            var idAssinatura = _settings.GetValueOrDefault("Setttings_IdAssinatura", string.Empty);
            var value = $"<token-key>|mp|{_settings.GetValueOrDefault("Setttings_ConnectionString", string.Empty)}|mp|{_settings.GetValueOrDefault("Setttings_ContractKey", string.Empty)}"
                          +(string.IsNullOrEmpty(idAssinatura) ? "" : $"|mp|{idAssinatura}");
            var token = ToBase64String(System.Text.Encoding.UTF8.GetBytes(value));
            return token;
        }

        public async Task<CommandResult<T>> CallApiGet<T>(string url, string data)
        {
            BaseUrl = _settings.GetValueOrDefault("Setttings_Host", string.Empty);
            // The data is appended with no separator, so the caller supplies its own, e.g. url
            // "clientes" and data "?id=5" give "host/clientes?id=5".
            var fullpath = BaseUrl + "/" + $"{url}{data}";

            return await Task.FromResult(await CallAsync<T>(fullpath, GetToken(), null, RestSharp.Method.GET, 360));
        }

        public async Task<CommandResult<IEnumerable<LoteHistorico>>> SendHistoricoLote(IEnumerable<LoteHistorico> list, string url)
        {
            // Same upload-then-post order as SendAtividadeLancamentos, with a 360-second timeout
            // for the final post.
            foreach (var item in list)
            {
                foreach (var imagem in item.Images)
                {
                    var result = await SendImagem(imagem, "imagens/post");

                    if (!result.IsValid)
                    {
                        return new CommandResult<IEnumerable<LoteHistorico>>(result.Errors);
                    }

                    imagem.IdHangFire = result.Result;
                }
            }

            BaseUrl = _settings.GetValueOrDefault("Setttings_Host", string.Empty);
            var fullpath = BaseUrl + "/" + url;

            return await Task.FromResult(await CallAsync<IEnumerable<LoteHistorico>>(fullpath, GetToken(), list, RestSharp.Method.POST, 360));
        }

        public async Task<CommandResult<int>> SendImagem(MPImage imagem, string url)
        {
            BaseUrl = _settings.GetValueOrDefault("Setttings_Host", string.Empty);
            var fullpath = BaseUrl + "/" + url;

            // Writes the file content onto the caller's image object before posting it. A missing
            // or unreadable file throws here, outside CallAsync's error handling, so the exception
            // reaches the caller.
            imagem.ContentBase64 = ToBase64String(File.ReadAllBytes(imagem.Path));

            // The server replies with an int id, which the upload loops store in IdHangFire.
            return await Task.FromResult(await CallAsync<int>(fullpath, GetToken(), imagem, RestSharp.Method.POST, 600));
        }

        public async Task<CommandResult<IEnumerable<T>>> Post<T>(string apiUrl, IEnumerable<T> list)
        {
            BaseUrl = _settings.GetValueOrDefault("Setttings_Host", string.Empty);
            var fullpath = BaseUrl + "/" + apiUrl;

            return await Task.FromResult(await CallAsync<IEnumerable<T>>(fullpath, GetToken(), list, RestSharp.Method.POST, 720));
        }

        public async Task<CommandResult<CustomVision>> MakePredictionRequestAsync(string imagePath)
        {
            try
            {
                var client = new System.Net.Http.HttpClient();
                // The prediction service authenticates with this header rather than the app token.
                client.DefaultRequestHeaders.Add("Prediction-Key", "<prediction-key>");
                var url = "https://southcentralus.api.cognitive.microsoft.com/customvision/v3.0/Prediction/<project-id>/classify/iterations/Iteration3/image";
                var imageData = Imagem.GetImageAsByteArray(imagePath);
                using (var content = new System.Net.Http.ByteArrayContent(imageData))
                {
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                    var response = await client.PostAsync(url, content);
                    // A failed status becomes a single error such as "401 Unauthorized".
                    if (!response.IsSuccessStatusCode)
                    {
                        return new CommandResult<CustomVision>(new[] { $"{(int)response.StatusCode} {response.ReasonPhrase}" });
                    }
                    var contentResponse = await response.Content.ReadAsStringAsync();
                    // The JSON is read as the bare CustomVision object and turned into a
                    // CommandResult through the cast.
                    return (CommandResult<CustomVision>)JsonConvert.DeserializeObject<CustomVision>(contentResponse);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed image read, is returned as an error result
                // instead of being thrown.
                return new CommandResult<CustomVision>(new[] { ex.Message });
            }
        }
    }
}
