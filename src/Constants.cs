/*
 * Holds the app's shared literal values: stored-setting key names, API routes, header names and
 * values, request codes, QR-code prefixes, colours and font sizes. Nothing here runs logic. Other
 * code reads these names so that the text used to write a key or build a request is the same text
 * used to read it back. Every value outside the nested Color class is a compile-time constant.
 * Color keeps its values in static fields, so they can be reassigned while the app runs.
 */
namespace FENLEVIA.App
{
    /// <summary>
    /// Const values are copied into each referencing assembly at compile time, so a changed value
    /// only reaches code that is rebuilt against it.
    /// </summary>
    public static class Constants
    {
		public const string AtividadeEmAndamento = "AtividadeEmAndamento";

		/// <summary>
		/// Each scheme prefix already ends in "://", so the rest of a link is appended directly
		/// after it with no extra separator.
		/// </summary>
		public const string AndroidAppProtocol = "androidapp://";
		public const string iOSAppProtocol = "iosapp://";

		/// <summary>
		/// These four keys share the "other:" prefix, while LastBuildKey has none and is matched as
		/// the plain text "LastBuild".
		/// </summary>
		public const string LastLoginEmail = "other:lastLoginEmail";
		public const string LastSync = "other:lastSync";
		public const string BaseUrl = "other:baseUrl";
		public const string ApiUrl = "other:apiUrl";
		public const string LastBuildKey = "LastBuild";

        /// <summary>
        /// The two request codes are distinct, so a result callback can tell a file-picker result
        /// (42) from a permission result (43).
        /// </summary>
        public const int SelectFileRequestCode = 42;
        public const int SelectFilePermissionRequestCode = 43;

        /// <summary>
        /// APIToken is a name and APITokenKey is the value paired with it; both are matched as
        /// exact text.
        /// </summary>
        public const string APIToken = "X-MASTERPLANTI-TOKEN-MOBILE";
		public const string APITokenKey = "YOUR_API_TOKEN_KEY";
		
        /// <summary>
        /// APIParam is two field names joined by APISeparator. Splitting "token|mp|connstring" on
        /// "|mp|" yields "token" and "connstring", in that order.
        /// </summary>
        public const string APISeparator = "|mp|";
		public const string APIParam = "token|mp|connstring";
        
        /// <summary>
        /// Page size for paged requests. At 500 per page, 1,200 records take three requests of 500,
        /// 500 and 200.
        /// </summary>
        public const int APIPagedSize = 500;
        public const string APICacheToken = "YOUR_CACHE_TOKEN";
		public const string APICacheBaseUrl = "https://app-cache.example";
		public const string APICacheBaseUrlHM = "https://hm-cache.example/";

		/// <summary>
		/// Routes carry no leading slash and are combined with a base address such as
		/// APICacheBaseUrl or APICacheBaseUrlHM. A few of them, like this one, begin with "api/".
		/// </summary>
		public const string APIGetConnectionStringUrl = "api/subscriptions/getconnstringbycontractkey";

		public const string ApiPingPong = "ping";
        public const string ApiCheckQueue = "queue/status";
        /// <summary>
        /// Read routes for each entity share a stem, and sub-resources extend it with a further
        /// segment, as in "atividades" and "atividades/grupos/mefs".
        /// </summary>
        public const string APICacheUrlGetAtividades = "atividades";
		public const string APICacheUrlGetAtividadesFuncionarios = "atividades/funcionarios";
		public const string APICacheUrlGetAtividadesMefs = "atividades/mefs";
		public const string APICacheUrlGetAtividadesGrupos = "atividades/grupos";
		public const string APICacheUrlGetAtividadesGruposFuncionarios = "atividades/grupos/funcionarios";
		public const string APICacheUrlGetAtividadesGruposMefs = "atividades/grupos/mefs";
		public const string APICacheUrlGetAtividadesColunasPersonalizadas = "atividades/colunaspersonalizadas";
		public const string APICacheUrlGetAtividadesCheckAlreadySyncedById = "atividades/checkatividadebyid";
		public const string APICacheUrlGetDescarteMotivos = "descartes/motivos";
        public const string APICacheUrlGetCiclosProdutivos = "ciclosprodutivos";
        public const string APICacheUrlGetEstagios = "ciclosprodutivos/estagios";
        public const string APICacheUrlGetCiclosProdutivosProduto = "ciclosprodutivos/produtos";
		public const string APICacheUrlGetEmpresas = "empresas";
        public const string APICacheUrlGetAlvos = "alvos";
		public const string APICacheUrlGetAlvoAvaliacoes = "alvos/avaliacoes";
		public const string APICacheUrlGetFuncionarios = "funcionarios";
        public const string APICacheUrlGetMefs = "mefs";
		public const string APICacheUrlGetJobStatus = "api/job/checkstatus";
		public const string APICacheUrlCancelJob = "api/job/cancelget";
		public const string APICacheUrlGetJobFullById = "api/job/getfullbyid";
		/// <summary>
		/// Routes from here to the images route send data rather than read it. The activity posting
		/// route carries a "v3" suffix, while the online variant has its own separate path.
		/// </summary>
		public const string APICacheUrlPostAtividades = "atividades/lancamentosv3";
        public const string APICacheUrlPostAtividadesOnline = "atividades/lancamentosOnline";
        public const string APICacheUrlPostHistoricosLote = "historicos/post";
		public const string APICacheUrlPostImagens = "imagens/post";
        public const string APICacheUrlGetProdutos = "produtos";
        public const string APICacheUrlGetProdutoComposicoes = "produtos/composicao";
        public const string APICacheUrlGetProdutoResultadosDeColheira = "produtos/resultadodecolheita";
        public const string APICacheUrlGetProdutoPorAtividade = "produtos/poratividade";
		public const string APICacheUrlGetProdutoComercial = "produtos/comercial";
		public const string APICacheUrlGetProdutoComercialByIdProduto = "produtos/comercialbyidproduto";
		public const string APICacheUrlGetProdutoPorAtividadeV2 = "produtos/poratividadev2";
		public const string APICacheUrlGetLotes = "lotes";
        public const string APICacheUrlGetLotesLocalizacoes = "lotes/localizacoes";
        public const string APICacheUrlGetLoteById = "lotes/getbyid";
        public const string APICacheUrlGetLocalizacoes = "localizacoes";
        public const string APICacheUrlGetLocalizacoesSub = "localizacoes/sub";
        public const string APICacheUrlGetLocalizacoesEspecificas = "localizacoes/especifica";
        public const string APICacheUrlGetSituacoes = "situacoes";
        public const string APICacheUrlGetStatus = "status";
        public const string APICacheUrlGetRequisiscao = "requisicao/get";
        public const string APICacheUrlGetPlanejamento = "planejamento";
        public const string APICacheUrlCheckOnline = "checkonline";
        public const string APICacheUrlGetOrdemProducao = "ordemproducao";
		public const string APICacheUrlGetOrdemProducaoByIdOP = "ordemproducao/getbyid";
		public const string APICacheUrlGetOrdemProducaoByIdCodigoPedidoCVH = "ordemproducao/getbyidpedidocvh";
		public const string APICacheUrlGetOrdemProducaoExpedicao = "ordemproducao/expedicao";
        public const string APICacheUrlConfigListaLoteDescricaoExibicao = "config/listalotedescricaoexibicao";
        public const string APICacheUrlConfigListaPlanejamentoDescricaoExibicao = "config/listaplanejamentodescricaoexibicao";
        public const string APICacheUrlConfigSituacaoStatusEstoque = "config/situacaostatusestoque";
        /// <summary>
        /// Unlike the relative routes, this is a complete absolute address.
        /// APICustomVisionPredictionKey and APICustomVisionPredictionKeyValue form the name and
        /// value sent alongside it.
        /// </summary>
        public const string APICustomVisionImageIteration3 = "https://southcentralus.api.cognitive.microsoft.com/customvision/v3.0/Prediction/YOUR_PROJECT_ID/classify/iterations/Iteration3/image";
        public const string APICustomVisionPredictionKey = "Prediction-Key";
        public const string APICustomVisionPredictionKeyValue = "YOUR_PREDICTION_KEY";

        /// <summary>
        /// Setting keys are compared as exact text. Some begin with "Setttings_" and others with
        /// "Settings_", and that spelling is part of each key.
        /// </summary>
        public const string SettingContractKey = "Setttings_ContractKey";
        public const string SettingIdAssinatura = "Setttings_IdAssinatura";
        public const string SettingConnectionString = "Setttings_ConnectionString";
        public const string SettingHostKey = "Setttings_Host";
		public const string SettingLogoutAfterSync = "Setttings_LogoutAfterSync";
		public const string SettingGroupProdutos = "Setttings_GroupProdutos";
		public const string SettingLancamentoAtividade_SalvarAndamentos = "Setttings_LancamentoAtividade_SalvarAndamento";
		public const string SettingPhoto_Quality = "Setttings_Photo_Quality";
		public const string SettingLista_LotesAplicarCores = "Setttings_Lista_LotesAplicarCores";
		/// <summary>
		/// This key and the ones below use the "Settings_" spelling. Three of the keys that follow
		/// drop the "Lista_" segment from their text even though their names include it.
		/// </summary>
		public const string SettingLista_AdicionarFuncionarioLogadoLancamentoAtividade = "Settings_Lista_AdicionarFuncionarioLogadoLancamentoAtividade";

		public const string SettingLista_QrCode_LeituraInfinita = "Settings_Lista_QrCode_LeituraInfinita";
		public const string SettingLista_QrCode_LeituraInfinitaDelay = "Settings_Lista_QrCode_LeituraInfinitaDelay";
        public const string SettingLista_UnidadesFuncionarioSugestaoQuantidadeColhieta = "Settings_UnidadesFuncionarioSugestaoQuantidadeColhieta";
        public const string SettingLista_ExibirTelaDeConfirmacaoDeLancamento = "Settings_ExibirTelaDeConfirmacaoDeLancamento";
        public const string SettingLista_Expedicao = "Settings_Expedicao";

        public const string SettingLista_LoteDescricaoExibicao = "Setttings_Lista_LoteDescricaoExibicao";
        public const string SettingLista_PlanejamentoDescricaoExibicao = "Setttings_Lista_PlanejamentoDescricaoExibicao";
        public const string Setting_SituacaoStatusEstoque = "Settings_SituacaoStatusEstoque";
        public const string SettingLista_AtividadeLancadaDescricaoExibicao = "Settings_Lista_AtividadeLancadaDescricaoExibicao";
        public const string SettingLista_OrdemProducaoDescricaoExibicao = "Settings_Lista_OrdemProducaoDescricaoExibicao";
        public const string SettingLista_OrdemProducaoProdutoDescricaoExibicao = "Settings_Lista_OrdemProducaoProdutoDescricaoExibicao";




        /// <summary>
        /// A Rijndael key must be one of the cipher's supported key lengths, and the IV must match
        /// its block size. Changing either value changes the output for the same input.
        /// </summary>
        public const string RijndaelKey = "YOUR_RIJNDAEL_KEY";
		public const string RijndaelIV = "YOUR_RIJNDAEL_IV";



		/// <summary>
		/// Fields here are mutable statics holding colour strings. Default is a colour name, while
		/// the other fields are "#RRGGBB" hex values.
		/// </summary>
		public class Color
		{
			public static string Default = "green";
			public static string White   = "#FFFFFF";
			public static string Black   = "#000000";
			public static string Darkgray   = "#333333";
			public static string Gray   = "#738182";
			public static string Lightgray   = "#efeff4";
			public static string Primary = "#1ab394";
			public static string LightPrimary = "#19b347";
			public static string Darkaccent = "#222d32";
			public static string Accent = "#3883af";
			public static string Statusbar = "#149e82";
			/// <summary>
			/// DarkPrimary and Statusbar hold equal text but are separate fields, so reassigning
			/// one leaves the other unchanged.
			/// </summary>
			public static string DarkPrimary = "#149e82";
			public static string ListItemTextColor = "#000000";
			public static string BackGroundPageColor = "#FFFFFF";
			public static string Red = "#FF0000";
		}

		public const string IconQrCode = "qrcodescan.png";
		public const string FontAwesome = "FontAwesome";

		public const string LancamentoAtividadeCurrent = "LancamentoAtividadeCurrent";


		/// <summary>
		/// Each QR prefix is wrapped in '#' on both sides. Because of the closing '#', "#LOCSUB#"
		/// does not start with "#LOC#", and "#OPCVH#" does not start with "#OP#". A prefix test
		/// therefore cannot mistake one code type for another.
		/// </summary>
		public const string QrCodePreFixAtividade = "#ATV#";
		

		public const string QrCodePreFixLocalizacao = "#LOC#";
		public const string QrCodePreFixLocalizacaoSub = "#LOCSUB#";
		public const string QrCodePreFixLocalizacaoEspecifica = "#LOCESP#";
		

		/// <summary>
		/// QrCodePreFixLoteRecipiente and QrCodePreFixLote hold the same text "#LOTE#", so any scan
		/// that begins with one also begins with the other.
		/// </summary>
		public const string QrCodePreFixLoteRecipiente = "#LOTE#";
		public const string QrCodePreFixLote = "#LOTE#";
		public const string QrCodePreFixNumeroLote = "#NLOTE#";

		
		/// <summary>
		/// Employee codes can carry either "#FUNC#" or the shorter "#F#". Neither prefix starts
		/// with the other, so each must be checked separately.
		/// </summary>
		public const string QrCodePreFixFuncionario = "#FUNC#";
		public const string QrCodePreFixFuncionariov2 = "#F#";

		
		public const string QrCodePreFixMef = "#MEF#";

		
		public const string QrCodePreFixDescarteMotivo = "#MDESCM#";

		
		public const string QrCodePreFixAlvo = "#ALVO#";

		
		public const string QrCodePreFixAvaliacao = "#ALVOAVAL#";

		
		public const string QrCodePreFixOrdemProducao = "#OP#";
		public const string QrCodePreFixCodigoPedidoCVH = "#OPCVH#";

		public const string QrCodePreFixCodigoProduto = "#PROD#";


		/// <summary>
		/// Shared text and icon sizes, in the units of whatever control reads them. The list title
		/// and the user quantity text are both 19.
		/// </summary>
		public const int ListTitleFontSize             = 19;
		public const int QuantidadeInformUserFontSize  = 19;
		
		public const int LabelFontSize          = 16;

		public const int ListLabelFontSize      = 13;
		public const int ListIconSize           = 10;
		
		public const int ButtonFontSize         = 30;

        /// <summary>
        /// Sizes for the shipping screen. The balance value (22) is the largest, followed by the
        /// product (20) and the quantity (18).
        /// </summary>
        public const int LargeFontExpedicaoSaldo         = 22;
        public const int LargeFontExpedicaoQuantidade    = 18;
        public const int LargeFontExpedicaoProduto       = 20;

	}
}
