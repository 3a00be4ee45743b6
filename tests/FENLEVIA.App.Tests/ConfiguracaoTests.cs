/*
 * Tests of the settings page, each on a fresh Aplicativo with its own data folder. They read
 * configuration QR codes through Scanner and check that a refused contract check, a malformed read
 * and an empty read leave every configuration key unset. One test checks connectivity against the
 * server's replacement, then again after disposing it. Another flips each picker and switch and
 * reads the stored value back both through Settings and on a newly opened settings page.
 */
using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Plugins;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Tests.Apoio;
using FENLEVIA.App.Views;
using Plugin.Settings;
using Xamarin.Forms;
using Xunit;
using Ajustes = FENLEVIA.App.Utilities.Helpers.Settings;

namespace FENLEVIA.App.Tests
{
    public class ConfiguracaoTests
    {
        /// <summary>
        /// After any failed configuration, every one of these keys must still be null.
        /// </summary>
        private static readonly string[] ChavesDaConfiguracao = { "Setttings_Host", "Setttings_ContractKey", "Setttings_IdAssinatura", "Setttings_ConnectionString" };

        [Fact]
        public async Task LerOQrCodeDeConfiguracaoPassaPelaVerificacaoDoContratoQueRecusaENadaGuarda()
        {
            using( var app = new Aplicativo() )
            {
                app.Iniciar();
                await Ui.Esperar( () => Ui.Visivel is ConfigPage );

                Ui.Tocar( AppResources.ButtonQRCodeConfigurar );
                await Ui.Esperar( () => Ui.Visivel is ScanPage );
                // Host, contract key and a number joined by "|mp|"; with no server started in this
                // test, the contract check refuses, as the ConfigFailedGetConnection alert shows.
                await Scanner.Ler( "http://127.0.0.1:9|mp|contrato-lido|mp|42" );

                await app.EsperarAlerta( AppResources.ConfigFailedGetConnection );
                // The loading text proves the check did run before it refused.
                Assert.Contains( "loading: " + AppResources.GetConnAndTestConnectivity, app.Saida );
                // The overlay must close before the page is checked, so the page is seen after the
                // flow ends.
                await Ui.Esperar( () => Aplicativo.Carregando == null );
                Assert.IsType<ConfigPage>( Ui.Visivel );
                Assert.All( ChavesDaConfiguracao, chave => Assert.Null( CrossSettings.Current.GetValueOrDefault( chave, (string)null ) ) );
                Assert.False( Ajustes.Configurado );
                Assert.Equal( AppResources.NaoConfigurado, Host().Text );
                // Neither the connectivity toast nor the sync page appeared: the refusal stopped
                // the flow there.
                Assert.DoesNotContain( app.Saida, l => l == "toast: " + AppResources.ConnectivityCompleted || l.StartsWith( "page: SincronizePage" ) );
            }
        }

        [Fact]
        public async Task SemConfiguracaoUmaLeituraMalFormadaOuVaziaFalhaEOTesteDeConexaoPedeAConfiguracao()
        {
            using( var app = new Aplicativo() )
            {
                app.Iniciar();
                await Ui.Esperar( () => Ui.Visivel is ConfigPage );

                // Without "|mp|" there is no contract key: the failure and the exception's message.
                Ui.Tocar( AppResources.ButtonQRCodeConfigurar );
                await Ui.Esperar( () => Ui.Visivel is ScanPage );
                await Scanner.Ler( "http://127.0.0.1:9" );
                // Two alerts: the generic failure, then the exception's message, which must have
                // text after the title.
                await Ui.Esperar( () => FormsPlatform.Alerts.Count == 2 );
                var alertas = FormsPlatform.Alerts.ToList();
                Assert.Equal( 2, alertas.Count );
                Assert.Equal( AppResources.ConfigTitle + ": " + AppResources.ConfigFailed, alertas[ 0 ] );
                Assert.StartsWith( AppResources.ConfigTitle + ": ", alertas[ 1 ] );
                Assert.NotEqual( AppResources.ConfigTitle + ": ", alertas[ 1 ] );

                // An empty read ends at once in the failure, and the button still opens the scanner.
                Ui.Tocar( AppResources.ButtonQRCodeConfigurar );
                await Ui.Esperar( () => Ui.Visivel is ScanPage );
                await Scanner.Ler( "" );
                // Alerts accumulate over the test, so the empty read's alert is the third.
                await Ui.Esperar( () => FormsPlatform.Alerts.Count == 3 );
                Assert.EndsWith( ": " + AppResources.ConfigFailed, FormsPlatform.Alerts[ 2 ] );
                Assert.IsType<ConfigPage>( Ui.Visivel );

                Ui.Tocar( AppResources.ButtonTestConnectivity );
                await app.EsperarAlerta( AppResources.NecessarioRealizarConfiguracao );
                // No loading text means the connectivity test stopped before trying the server.
                Assert.DoesNotContain( "loading: " + AppResources.TestConnectivity, app.Saida );
                Assert.All( ChavesDaConfiguracao, chave => Assert.Null( CrossSettings.Current.GetValueOrDefault( chave, (string)null ) ) );
            }
        }

        [Fact]
        public async Task TestaAConexaoComOServidorEAcusaQuandoEleParou()
        {
            // ComServidor must run before Configurado, or the host falls back to the address with
            // no server.
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                app.Iniciar();
                // A configured device opens on the sync page, so the settings page is reached
                // through the menu.
                await Ui.Esperar( () => Ui.Visivel is SincronizePage );
                await Ui.Menu( AppResources.MenuConfiguracao );
                await Ui.Esperar( () => Ui.Visivel is ConfigPage );
                Assert.Equal( AppResources.Configurado, Host().Text );

                Ui.Tocar( AppResources.ButtonTestConnectivity );
                await app.EsperarToast( AppResources.ConnectivityCompleted );
                Assert.Contains( "loading: " + AppResources.TestConnectivity, app.Saida );

                app.Servidor.Dispose();
                Ui.Tocar( AppResources.ButtonTestConnectivity );
                await app.EsperarAlerta( AppResources.SemConexao );
                // Still a single success toast: the second try, with the server gone, ends only in
                // the SemConexao alert.
                Assert.Single( app.Saida, "toast: " + AppResources.ConnectivityCompleted );
            }
        }

        [Fact]
        public async Task CadaAjusteGuardaSeuValorQueOCodigoQueOLeVeEAProximaTelaMostra()
        {
            using( var app = new Aplicativo() )
            {
                app.Iniciar();
                await Ui.Esperar( () => Ui.Visivel is ConfigPage );

                var qualidade = Controle<Picker>( AppResources.SettingPhotoQualirtPlaceHolder );
                // Photo quality index 0, 1 and 2 store 0, 50 and 100; the default index is 2.
                Assert.Equal( 2, qualidade.SelectedIndex );
                qualidade.SelectedIndex = 0;
                Assert.Equal( 0, Ajustes.PhotoQuality );
                qualidade.SelectedIndex = 2;
                Assert.Equal( 100, Ajustes.PhotoQuality );
                qualidade.SelectedIndex = 1;
                Assert.Equal( 50, Ajustes.PhotoQuality );

                var intervalo = Controle<Picker>( AppResources.SettingQRCodeLeituraInfinitaDelay );
                // Delay index 0 stores 200 and index 2 stores 1000; the default index is 1.
                Assert.Equal( 1, intervalo.SelectedIndex );
                intervalo.SelectedIndex = 2;
                Assert.Equal( 1000, Ajustes.QrCodeLeituraInfinitaDelay );
                intervalo.SelectedIndex = 0;
                Assert.Equal( 200, Ajustes.QrCodeLeituraInfinitaDelay );

                // Each switch shows its default and, flipped, is read back flipped.
                var chaves = new (string Rotulo, bool Padrao, System.Func<bool> Lido)[]
                {
                    ( AppResources.SettingExpedicao, false, () => Ajustes.ExpedicaoSync ),
                    ( AppResources.LogoutAfterSync, false, () => Ajustes.LogoutAfterSync ),
                    ( AppResources.SettingAtividadeLancamentoSalvarAndamento, true, () => Ajustes.SalvarLancamentoEmAdamento ),
                    ( AppResources.SettingAplicarCoreListaLotes, true, () => Ajustes.AplicarCoresListaLotes ),
                    ( AppResources.SettingAdicionarFuncionarioLogadoLancamentoAtividade, false, () => Ajustes.AdicionarFuncionarioLogadoLancamentoAtividade ),
                    ( AppResources.SettingUnidadesFuncionarioSugestaoColheita, false, () => Ajustes.UtilizarUnidadesFuncionarioParaSugestaoQuantidadeColheita ),
                    ( AppResources.SettingQRCodeLeituraInfinita, false, () => Ajustes.QrCodeLeituraInfinita ),
                    ( AppResources.SettingMostrarTelaDeConfirmacao, false, () => Ajustes.ExibirConfirmacaoParaLancamentoAtividade )
                };
                foreach( var chave in chaves )
                {
                    var interruptor = Controle<Switch>( chave.Rotulo );
                    Assert.Equal( chave.Padrao, interruptor.IsToggled );
                    interruptor.IsToggled = !chave.Padrao;
                    // The label is the assertion message, naming the switch that failed.
                    Assert.True( chave.Lido() == !chave.Padrao, chave.Rotulo );
                }

                // A new settings page shows what was stored.
                await Ui.Menu( AppResources.MenuConfiguracao );
                // The menu pushes a second ConfigPage; waiting for both it and its visibility
                // makes Controle read the new page.
                await Ui.Esperar( () => App.NavigationPage.Navigation.NavigationStack.Count( p => p is ConfigPage ) == 2 && Ui.Visivel is ConfigPage );
                // The new page shows the last values set (index 1 and 0), not the defaults.
                Assert.Equal( 1, Controle<Picker>( AppResources.SettingPhotoQualirtPlaceHolder ).SelectedIndex );
                Assert.Equal( 0, Controle<Picker>( AppResources.SettingQRCodeLeituraInfinitaDelay ).SelectedIndex );
                Assert.All( chaves, chave => Assert.Equal( !chave.Padrao, Controle<Switch>( chave.Rotulo ).IsToggled ) );
            }
        }

        /// <summary>
        /// The host entry shows Configurado or NaoConfigurado rather than the host itself.
        /// </summary>
        private static Entry Host() => Ui.Elementos( Ui.Visivel ).OfType<Entry>().Single( e => e.Placeholder == AppResources.PlaceHolderHost );

        /// <summary>The switch or picker on the row of this label of the settings page.</summary>
        private static T Controle<T>( string rotulo ) where T : View
        {
            // The label must be unique on the visible page and sit in a Grid, or this throws; the
            // control is the single T on the label's row.
            var label = (Label)Ui.ComTexto( rotulo ).Single();
            return ( (Grid)label.Parent ).Children.OfType<T>().Single( c => Grid.GetRow( c ) == Grid.GetRow( label ) );
        }
    }
}
