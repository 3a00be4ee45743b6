// Stand-in for the company server, which cannot be had here. It is not the real server: an
// HttpListener on http://127.0.0.1:<port>/ that answers the paths the app calls (src/Constants.cs,
// src/Services/**) from the JSON files of a data folder, in the form that the app's BaseApi and
// NewtonsoftJsonSerializer read: a success is status 200 with the bare JSON value, an error is a
// non-200 status with {"Errors":["…"]}.

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace FENLEVIA.App.Server
{
    /// <summary>
    /// A running server. Start it with <see cref="Start"/>; Dispose stops it. Nothing about the
    /// answers is written into the code: every row comes from the data folder.
    /// </summary>
    public sealed class Servidor : IDisposable
    {
        /// <summary>The header the app puts on every call (src/Services/API/BaseApi.cs, SetToken).</summary>
        public const string TokenHeader = "X-LANVEVIK-TOKEN-MOBILE";

        /// <summary>
        /// GET paths whose answer is the content of their file as it is, [] when there is none:
        /// the list paths of the sync (SyncService.Sync and the services' GetListFromApi).
        /// </summary>
        private static readonly string[] ListPaths =
        {
            "alvos", "alvos/avaliacoes",
            "atividades", "atividades/mefs", "atividades/funcionarios", "atividades/grupos",
            "atividades/grupos/funcionarios", "atividades/grupos/mefs", "atividades/colunaspersonalizadas",
            "ciclosprodutivos", "ciclosprodutivos/produtos", "ciclosprodutivos/estagios",
            "descartes/motivos", "empresas", "funcionarios", "mefs", "situacoes", "status",
            "localizacoes", "localizacoes/sub", "localizacoes/especifica",
            "produtos", "produtos/composicao", "produtos/resultadodecolheita",
            "planejamento", "requisicao/get", "ordemproducao", "lotes", "lotes/localizacoes",
        };

        /// <summary>
        /// GET paths of single values read by the app's ConfigService (GetFromApi&lt;string&gt; for the
        /// two display lists, GetFromApi&lt;SituacaoStatusEstoque&gt;): the file as it is, null when none.
        /// </summary>
        private static readonly string[] ValuePaths =
        {
            "config/listalotedescricaoexibicao", "config/listaplanejamentodescricaoexibicao", "config/situacaostatusestoque",
        };

        private readonly Dictionary<string, Func<Request, JsonNode>> _get = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Func<Request, JsonNode>> _post = new(StringComparer.OrdinalIgnoreCase);
        private readonly HttpListener _listener = new HttpListener();
        private readonly Task _loop;

        private Servidor(int port, string dataFolder)
        {
            Port = port;
            Data = new DataFolder(dataFolder);
            var endpoints = new Endpoints(Data);

            foreach (var path in ListPaths)
                _get[path] = r => Verbatim(r.Path, new JsonArray());
            foreach (var path in ValuePaths)
                _get[path] = r => Verbatim(r.Path, null);
            _get["ping"] = r => JsonValue.Create("pong");
            _get["lotes/getbyid"] = endpoints.LoteById;
            _get["ordemproducao/getbyid"] = endpoints.OrdemProducaoById;
            _get["ordemproducao/getbyidpedidocvh"] = endpoints.OrdemProducaoByCodigoPedido;
            _get["produtos/comercial"] = r => r.Query("idproduto") == null ? Verbatim(r.Path, new JsonArray()) : endpoints.ProdutoComercialByProduto(r);
            _get["produtos/poratividadev2"] = endpoints.ProdutoPorAtividade;
            _get["atividades/checkatividadebyid"] = endpoints.CheckAtividade;
            _get["api/job/checkstatus"] = endpoints.JobStatus;

            _post["imagens/post"] = endpoints.PostImagem;
            _post["atividades/lancamentosv3"] = endpoints.PostLancamentos;
            _post["atividades/lancamentosOnline"] = endpoints.PostLancamentosOnline;
            _post["historicos/post"] = endpoints.PostEcho;
            _post["ordemproducao/expedicao"] = endpoints.PostEcho;

            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            _loop = Task.Run(AcceptLoop);
        }

        /// <summary>
        /// Starts a server on http://127.0.0.1:&lt;port&gt;/ serving from dataFolder (created if missing).
        /// Port 0 takes a free port; <see cref="Port"/> tells which.
        /// </summary>
        public static Servidor Start(int port, string dataFolder)
        {
            if (string.IsNullOrWhiteSpace(dataFolder))
                throw new ArgumentException("a data folder is needed", nameof(dataFolder));
            return new Servidor(port == 0 ? FreePort() : port, dataFolder);
        }

        public int Port { get; }

        /// <summary>The value for the app's setting Setttings_Host: no trailing slash, the app adds "/path".</summary>
        public string Host => $"http://127.0.0.1:{Port}";

        public DataFolder Data { get; }

        /// <summary>When set, one line per request ("GET lotes 200").</summary>
        public TextWriter Log { get; set; }

        public void Dispose()
        {
            try
            {
                _listener.Stop();
                _listener.Close();
                _loop.Wait(TimeSpan.FromSeconds(5));
            }
            catch (Exception)
            {
                // Stopping a listener that is already stopped is harmless.
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task AcceptLoop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    continue;
                }

                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var method = context.Request.HttpMethod;
            var path = (context.Request.Url?.AbsolutePath ?? "").Trim('/');
            int status;
            JsonNode body;
            try
            {
                status = 200;
                body = Answer(context.Request, method, Uri.UnescapeDataString(path));
            }
            catch (ServerAnswer answer)
            {
                status = answer.Status;
                body = answer.Body;
            }
            catch (Exception e)
            {
                status = 500;
                body = new ServerAnswer(500, e.Message).Body;
            }

            try
            {
                var bytes = Encoding.UTF8.GetBytes(body == null ? "null" : body.ToJsonString(DataFolder.Compact));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client has gone; nothing to answer.
            }

            try
            {
                Log?.WriteLine($"{method} {path}{context.Request.Url?.Query} {status}");
            }
            catch (Exception)
            {
                // A closed log does not stop the server.
            }
        }

        private JsonNode Answer(HttpListenerRequest http, string method, string path)
        {
            if (string.IsNullOrWhiteSpace(http.Headers[TokenHeader]))
                throw new ServerAnswer(401, $"the header {TokenHeader} is missing");

            var table = method == "GET" ? _get : method == "POST" ? _post : null;
            if (table == null || !table.TryGetValue(path, out var handler))
            {
                if (_get.ContainsKey(path) || _post.ContainsKey(path))
                    throw new ServerAnswer(405, $"{method} is not served on {path}");
                throw new ServerAnswer(404, $"{method} {path} is not served");
            }

            // The canonical spelling (e.g. atividades/lancamentosOnline) names the file.
            foreach (var key in table.Keys)
                if (string.Equals(key, path, StringComparison.OrdinalIgnoreCase))
                    path = key;

            var refusal = Data.ErrorsIn(path);
            if (refusal != null)
                throw new ServerAnswer(400, refusal);

            string body = null;
            if (method == "POST")
                using (var reader = new StreamReader(http.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();

            return handler(new Request(path, http.Url?.Query, body));
        }

        /// <summary>The file of the path as it is; the given default when there is none.</summary>
        private JsonNode Verbatim(string path, JsonNode missing)
        {
            var text = Data.ReadText(path);
            return string.IsNullOrWhiteSpace(text) ? missing : DataFolder.Parse(path, text);
        }
    }

    /// <summary>What a handler needs of a request: its path, its query values and its body.</summary>
    public sealed class Request
    {
        private readonly Dictionary<string, string> _query = new(StringComparer.OrdinalIgnoreCase);

        public Request(string path, string query, string body)
        {
            Path = path;
            Body = body;
            foreach (var pair in (query ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = pair.IndexOf('=');
                var name = Uri.UnescapeDataString(equals < 0 ? pair : pair.Substring(0, equals));
                _query[name] = equals < 0 ? "" : Uri.UnescapeDataString(pair.Substring(equals + 1));
            }
        }

        public string Path { get; }

        public string Body { get; }

        /// <summary>The query value (the name without regard to case), or null when the query has none.</summary>
        public string Query(string name) => _query.TryGetValue(name, out var value) ? value : null;

        /// <summary>The query value, or a 400 answer naming it when it is missing or empty.</summary>
        public string Required(string name)
        {
            var value = Query(name);
            if (string.IsNullOrWhiteSpace(value))
                throw new ServerAnswer(400, $"{Path} needs the query value {name}");
            return value;
        }
    }
}
