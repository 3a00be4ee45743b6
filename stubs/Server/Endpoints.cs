// Stand-in for the company server: the endpoints that do more than hand out a file. It is not the
// real server; each lookup filters the rows of a data-folder file by the query values the app sends,
// and each POST appends what it receives to its file and answers in the shape the app reads.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace FENLEVIA.App.Server
{
    internal sealed class Endpoints
    {
        /// <summary>
        /// The app's enum AtividadePadrao (src/Enums/AtividadePadrao.cs), so that a TipoAtividade
        /// given as a name or as a number means the same.
        /// </summary>
        private static readonly Dictionary<string, int> AtividadePadrao = new(StringComparer.OrdinalIgnoreCase)
        {
            ["Plantio"] = 0, ["Descarte"] = 1, ["Colheita"] = 2, ["TransplanteDeMudas"] = 4,
            ["AlteracaoEstagio"] = 5, ["AlteracaoLocalizacao"] = 6, ["Multiplicacao"] = 7,
            ["PreenchimentoRecipiente"] = 8, ["Normal"] = 9, ["Divisao"] = 10, ["EntregaLotes"] = 11,
            ["ProdutoComercialClassificacao"] = 12, ["Packing"] = 13, ["DescarteParcial"] = 14,
            ["Transformacao"] = 15, ["AlteracaoDeEmpresa"] = 16, ["PreenchimentoDeRecipiente"] = 100,
            ["LimpezaDeRecipiente"] = 101,
        };

        /// <summary>
        /// The types the sync asks for by name (SyncService.Sync: Plantio, Descarte, AlteracaoEstagio,
        /// Normal). Its last call, without a type, is the plans' set: the rows of every other type.
        /// </summary>
        private static readonly string[] TiposPedidosPorNome = { "Plantio", "Descarte", "AlteracaoEstagio", "Normal" };

        /// <summary>The app's enum JobStateName (src/Enums/JobStateName.cs): Enqueued 0 … Succeeded 4.</summary>
        private static readonly string[] JobStateName = { "Enqueued", "Failed", "Processing", "Scheduled", "Succeeded" };

        private const string Lancamentos = "atividades/lancamentosv3";
        private const string LancamentosOnline = "atividades/lancamentosOnline";
        private const string Jobs = "api/job/jobs";

        private readonly DataFolder _data;

        public Endpoints(DataFolder data)
        {
            _data = data;
        }

        /// <summary>
        /// lotes/getbyid?idLote=&amp;empresa= (LoteService.GetFullByIdAsyncFromAPI, read by
        /// QrCode.ReadQrCodeExpedicao): the one Lote of lotes.json with that Id and, when given, that
        /// Empresa (Lote.Empresa is the company Id, the logged-in EmpresaId); 404 when there is none.
        /// </summary>
        public JsonNode LoteById(Request r)
        {
            var id = r.Required("idLote");
            var empresa = r.Query("empresa");
            var lote = _data.ReadRows("lotes").FirstOrDefault(l =>
                Json.FieldEquals(l, "Id", id) && (string.IsNullOrEmpty(empresa) || Json.FieldEquals(l, "Empresa", empresa)));
            if (lote == null)
                throw new ServerAnswer(404, $"lote {id} of empresa {empresa} not found");
            return lote.DeepClone();
        }

        /// <summary>
        /// ordemproducao/getbyid?idOP= (OrdemProducaoService.GetListFromApiById): the rows of
        /// ordemproducao.json of that order, IdOC = idOP (OrdemProducaoRepository.GetById, DeleteByIdOP).
        /// </summary>
        public JsonNode OrdemProducaoById(Request r)
        {
            var id = r.Required("idOP");
            return Json.Where(_data.ReadRows("ordemproducao"), o => Json.FieldEquals(o, "IdOC", id));
        }

        /// <summary>
        /// ordemproducao/getbyidpedidocvh?codigo= (OrdemProducaoService.GetListFromApiByIdCodigoPedidoCVH):
        /// the rows whose CodigoRetornoIntegracao is the code, the column OrdemProducaoRepository's
        /// GetByCodigoPedido… query matches the scanned #OPCVH# code against.
        /// </summary>
        public JsonNode OrdemProducaoByCodigoPedido(Request r)
        {
            var codigo = r.Required("codigo");
            return Json.Where(_data.ReadRows("ordemproducao"), o => Json.FieldEquals(o, "CodigoRetornoIntegracao", codigo));
        }

        /// <summary>
        /// produtos/comercial?idproduto= (ProdutoComercialService.GetListFromApiByIdProduto): the rows
        /// of produtos/comercial.json that belong to the product. The app reads them back with
        /// ProdutoComercialRepository.GetByProdutoId, which joins IdGrupoDeProdutoComercial to the
        /// product's Planti_IdGrupoProdutoComercial; so do these: the product (from produtos.json)
        /// gives its group, and a product without a group has none.
        /// </summary>
        public JsonNode ProdutoComercialByProduto(Request r)
        {
            var id = r.Required("idproduto");
            var produto = _data.ReadRows("produtos").FirstOrDefault(p => Json.FieldEquals(p, "Id", id)) as JsonObject;
            var grupo = produto == null ? null : Json.Text(Json.Field(produto, "Planti_IdGrupoProdutoComercial"));
            if (string.IsNullOrEmpty(grupo))
                return new JsonArray();
            return Json.Where(_data.ReadRows("produtos/comercial"), c => Json.FieldEquals(c, "IdGrupoDeProdutoComercial", grupo));
        }

        /// <summary>
        /// produtos/poratividadev2[?tipoAtividade=] (ProdutoPorAtividadeService.GetListFromApi): with a
        /// type, the rows whose TipoAtividade is that AtividadePadrao (name or number on either side);
        /// without one (the sync's "planejamentos" call) the rows of the types not asked for by name,
        /// so that the sync's five calls together bring every row once.
        /// </summary>
        public JsonNode ProdutoPorAtividade(Request r)
        {
            var rows = _data.ReadRows(r.Path);
            var tipo = r.Query("tipoAtividade");
            if (!string.IsNullOrEmpty(tipo))
                return Json.Where(rows, p => SameTipo(p, tipo));
            return Json.Where(rows, p => !TiposPedidosPorNome.Any(t => SameTipo(p, t)));
        }

        private static bool SameTipo(JsonNode row, string tipo)
        {
            var value = row is JsonObject o ? Json.Text(Json.Field(o, "TipoAtividade")) : null;
            return value != null && string.Equals(TipoNumber(value), TipoNumber(tipo), StringComparison.OrdinalIgnoreCase);
        }

        private static string TipoNumber(string tipo)
        {
            return AtividadePadrao.TryGetValue(tipo.Trim(), out var n) ? n.ToString(CultureInfo.InvariantCulture) : tipo.Trim();
        }

        /// <summary>
        /// atividades/checkatividadebyid?id= (AtividadeLancamentoService.CheckAtividadeOnlineAlreadySynced):
        /// true when an entry with that Id has been received by lancamentosv3 or lancamentosOnline.
        /// </summary>
        public JsonNode CheckAtividade(Request r)
        {
            var id = r.Required("id");
            var received = _data.ReadRows(Lancamentos).Concat(_data.ReadRows(LancamentosOnline));
            return JsonValue.Create(received.Any(l => Json.FieldEquals(l, "Id", id)));
        }

        /// <summary>
        /// api/job/checkstatus?idJob= (for SyncOnline.CheckStatus): the Job of
        /// api/job/jobs.json with that Id, as it is in the file (a test may set it to Failed there).
        /// </summary>
        public JsonNode JobStatus(Request r)
        {
            var id = r.Required("idJob");
            var job = _data.ReadRows(Jobs).FirstOrDefault(j => Json.FieldEquals(j, "Id", id));
            if (job == null)
                throw new ServerAnswer(404, $"job {id} not found");
            return job.DeepClone();
        }

        /// <summary>imagens/post (ApiService.SendImagem, one MPImage): stored; the answer is its new int id, the count of stored images.</summary>
        public JsonNode PostImagem(Request r)
        {
            if (Body(r) is not JsonObject imagem)
                throw new ServerAnswer(400, $"{r.Path} takes one image object");
            lock (_data.Lock)
            {
                var count = Append(r.Path, new JsonArray(imagem));
                return JsonValue.Create(count);
            }
        }

        /// <summary>
        /// atividades/lancamentosv3 (ApiService.SendAtividadeLancamentos, read as IEnumerable&lt;int&gt;):
        /// the entries are stored; the answer is one int per entry, its number in the stored list.
        /// </summary>
        public JsonNode PostLancamentos(Request r)
        {
            var entries = BodyArray(r);
            lock (_data.Lock)
            {
                var count = Append(r.Path, entries);
                return new JsonArray(Enumerable.Range(count - entries.Count + 1, entries.Count).Select(i => (JsonNode)i).ToArray());
            }
        }

        /// <summary>
        /// atividades/lancamentosOnline (AtividadeLancamentoService.SendApiOnline, read as
        /// IEnumerable&lt;int&gt; = the job ids the app stores in IdJob): the entries are stored as
        /// lancamentosv3 stores them, and each gets a job in api/job/jobs.json. The entry is stored by
        /// then, so the job is created Succeeded; the answer is the job ids, one per entry.
        /// </summary>
        public JsonNode PostLancamentosOnline(Request r)
        {
            var entries = BodyArray(r);
            lock (_data.Lock)
            {
                var jobs = _data.ReadRows(Jobs);
                var next = jobs.Select(j => j is JsonObject o && int.TryParse(Json.Text(Json.Field(o, "Id")), out var n) ? n : 0)
                    .DefaultIfEmpty(0).Max() + 1;
                var ids = new JsonArray();
                foreach (var entry in entries)
                {
                    var entryId = entry is JsonObject o ? Json.Text(Json.Field(o, "Id")) : null;
                    jobs.Add(NewJob(next, entryId));
                    ids.Add(next++);
                }

                Append(r.Path, entries);
                _data.Write(Jobs, jobs);
                return ids;
            }
        }

        /// <summary>
        /// historicos/post (ApiService.SendHistoricoLote) and ordemproducao/expedicao
        /// (OrdemProducaoService.SendOrdemProducao), both read as the list of stored rows: the rows
        /// are stored and sent back.
        /// </summary>
        public JsonNode PostEcho(Request r)
        {
            var rows = BodyArray(r);
            lock (_data.Lock)
                Append(r.Path, rows);
            return rows;
        }

        /// <summary>
        /// A job in the shape of the app's Job (src/Models/Data/Job.cs): StateId is the JobStateName
        /// number of StateName, StateJSON the list of its JobStates, Arguments the entry's Id. Each
        /// JobState's Id is its JobStateName number too, so StateId also points at the current state
        /// in StateJSON, which is how SyncOnline.CheckStatus finds the state's Reason.
        /// </summary>
        private static JsonObject NewJob(int id, string entryId)
        {
            var now = DateTime.Now;
            var states = new JsonArray();
            foreach (var name in new[] { "Enqueued", "Processing", "Succeeded" })
                states.Add(new JsonObject
                {
                    ["Id"] = Array.IndexOf(JobStateName, name),
                    ["JobId"] = id,
                    ["Name"] = name,
                    ["CreatedAt"] = now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
                });

            return new JsonObject
            {
                ["Id"] = id,
                ["StateId"] = Array.IndexOf(JobStateName, "Succeeded"),
                ["StateName"] = "Succeeded",
                ["InvocationData"] = "atividades/lancamentosOnline",
                ["Arguments"] = new JsonArray(JsonValue.Create(entryId)).ToJsonString(),
                ["CreatedAt"] = now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
                ["StateJSON"] = states.ToJsonString(),
            };
        }

        /// <summary>Adds the rows to the path's file (kept as an array) and gives the file's new row count.</summary>
        private int Append(string path, JsonArray rows)
        {
            lock (_data.Lock)
            {
                var stored = _data.ReadRows(path);
                foreach (var row in rows)
                    stored.Add(row?.DeepClone());
                _data.Write(path, stored);
                return stored.Count;
            }
        }

        private static JsonNode Body(Request r)
        {
            if (string.IsNullOrWhiteSpace(r.Body))
                throw new ServerAnswer(400, $"{r.Path} needs a JSON body");
            try
            {
                return JsonNode.Parse(r.Body);
            }
            catch (JsonException e)
            {
                throw new ServerAnswer(400, $"the body of {r.Path} is not JSON: {e.Message}");
            }
        }

        private static JsonArray BodyArray(Request r)
        {
            return Body(r) as JsonArray ?? throw new ServerAnswer(400, $"{r.Path} takes a JSON array");
        }
    }
}
