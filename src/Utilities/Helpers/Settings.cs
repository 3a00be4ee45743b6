/*
 * Exposes app preferences as typed static properties read from the resolved settings store, each
 * with a default for unset keys.
 */
using FENLEVIA.App.Models.Data;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace FENLEVIA.App.Utilities.Helpers
{
	public static class Settings
	{
		private static ISettings _settings { get; set; }

		/// <summary>
		/// Must run before any property is read, because every property uses _settings.
		/// </summary>
		public static void Init()
		{
			_settings = Resolver.Resolve<ISettings>();
		}

		public static bool SalvarLancamentoEmAdamento
			=> _settings.GetValueOrDefault("Setttings_LancamentoAtividade_SalvarAndamento", true);

		public static bool LogoutAfterSync
			 => _settings.GetValueOrDefault("Setttings_LogoutAfterSync", false);

		public static bool AplicarCoresListaLotes
			=> _settings.GetValueOrDefault("Setttings_Lista_LotesAplicarCores", true);

		/// <summary>
		/// Used as the compression quality when taking photos.
		/// </summary>
		public static int PhotoQuality
			=> _settings.GetValueOrDefault("Setttings_Photo_Quality", 100);

		/// <summary>
		/// True only when both the contract key and the host are non-empty.
		/// </summary>
		public static bool Configurado
			=> !string.IsNullOrEmpty(_settings.GetValueOrDefault("Setttings_ContractKey", string.Empty)) && !string.IsNullOrEmpty(_settings.GetValueOrDefault("Setttings_Host", string.Empty));

		public static bool AdicionarFuncionarioLogadoLancamentoAtividade
			=> _settings.GetValueOrDefault("Settings_Lista_AdicionarFuncionarioLogadoLancamentoAtividade", false);

		public static bool QrCodeLeituraInfinita
			=> _settings.GetValueOrDefault("Settings_Lista_QrCode_LeituraInfinita", false);

		/// <summary>
		/// Defaults to 500 when unset.
		/// </summary>
		public static int QrCodeLeituraInfinitaDelay
			=> _settings.GetValueOrDefault("Settings_Lista_QrCode_LeituraInfinitaDelay", 500);

		public static bool UtilizarUnidadesFuncionarioParaSugestaoQuantidadeColheita
		=> _settings.GetValueOrDefault("Settings_UnidadesFuncionarioSugestaoQuantidadeColhieta", false);

		public static bool ExibirConfirmacaoParaLancamentoAtividade
			=> _settings.GetValueOrDefault("Settings_ExibirTelaDeConfirmacaoDeLancamento", false);

		public static bool ExpedicaoSync
		=> _settings.GetValueOrDefault("Settings_Expedicao", false);
		public static SituacaoStatusEstoque SituacaoStatusEstoque
		{
			get
			{
				var json = _settings.GetValueOrDefault("Settings_SituacaoStatusEstoque", string.Empty);

				// Each read deserializes the stored JSON again, so changes to the returned object
				// are not saved. An empty value gives a new default instance.
				return string.IsNullOrEmpty(json) ? new SituacaoStatusEstoque() : JsonConvert.DeserializeObject<SituacaoStatusEstoque>(json);
			}
		}
	}
}
