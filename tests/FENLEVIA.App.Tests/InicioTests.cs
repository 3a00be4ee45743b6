/*
 * Starts the app as a device would. From an empty folder it must create the database schema, open
 * HomePage and push the configuration page. With a configured server it must sync, sync again when
 * the stored build no longer matches, and then log in.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Tests.Apoio;
using FENLEVIA.App.Views;
using Plugin.Settings;
using SQLite;
using Xunit;

namespace FENLEVIA.App.Tests
{
    public class InicioTests
    {
        /// <summary>
        /// With no server and no settings, the start pushes ConfigPage over HomePage, and the
        /// database file already holds the entry, lot history, image and order tables.
        /// </summary>
        [Fact]
        public async Task ComPastaVaziaCriaOEsquemaMostraATelaInicialEPedeAConfiguracao()
        {
            using( var app = new Aplicativo() )
            {
                app.Iniciar();

                await Ui.Esperar( () => Ui.Visivel is ConfigPage );
                var inicio = (HomePage)App.NavigationPage.RootPage;
                Assert.True( Ui.Mostra( AppResources.MenuLogin, inicio ) );
                Assert.True( Ui.Mostra( AppResources.MenuSincronizacao, inicio ) );
                Assert.True( Ui.Mostra( AppResources.MenuConfiguracao, inicio ) );
                // Only the first two words of each page line are compared, so any text after the
                // page name is ignored.
                Assert.Equal( new[] { "page: HomePage", "page: ConfigPage" }, app.Saida.Where( l => l.StartsWith( "page:" ) ).Select( l => l.Split( ' ' ).Take( 2 ) ).Select( p => string.Join( " ", p ) ) );

                using( var banco = new SQLiteConnection( Path.Combine( app.Pasta, "fenlevia.db3" ) ) )
                {
                    var tabelas = banco.QueryScalars<string>( "SELECT name FROM sqlite_master WHERE type = 'table'" );
                    Assert.Contains( "atividade_lancamentos", tabelas );
                    Assert.Contains( "historicos_lotes", tabelas );
                    Assert.Contains( "images", tabelas );
                    Assert.Contains( "ordens_producao", tabelas );
                }

                // The sync tile on the unconfigured device sends to the configuration, with no loading left over it.
                await App.NavigationPopAsync();
                Ui.Tocar( AppResources.MenuSincronizacao );
                await Ui.Esperar( () => Ui.Visivel is SincronizePage );
                Ui.Tocar( AppResources.ButtonSincronizar );
                // Syncing without configuration raises this alert, then sends the user to
                // ConfigPage.
                await app.EsperarAlerta( AppResources.NecessarioRealizarConfiguracao );
                await Ui.Esperar( () => Ui.Visivel is ConfigPage );
                Assert.Null( Aplicativo.Carregando );
            }
        }

        /// <summary>
        /// Syncs, restarts as a new build, syncs again when asked, then logs in.
        /// </summary>
        [Fact]
        public async Task SincronizaEEntra()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                app.Iniciar();
                await app.Sincronizar();
                // Started again as a new build: that empties the reference tables, so the start asks for a sync.
                CrossSettings.Current.AddOrUpdateValue( "LastBuild", "0.0.0.0" );
                app.Iniciar();
                await Ui.Esperar( () => Ui.Visivel is SincronizePage );
                await app.Sincronizar();
                await app.Entrar( "ana@viveiro.test", "senha123" );
                Assert.True( app.Toast( AppResources.LoginSucceded ) );
            }
        }
    }
}
