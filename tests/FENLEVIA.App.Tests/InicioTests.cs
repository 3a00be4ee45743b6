using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Tests.Apoio;
using FENLEVIA.App.Views;
using SQLite;
using Xunit;

namespace FENLEVIA.App.Tests
{
    public class InicioTests
    {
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
                Assert.Equal( new[] { "page: HomePage", "page: ConfigPage" }, app.Saida.Where( l => l.StartsWith( "page:" ) ).Select( l => l.Split( ' ' ).Take( 2 ) ).Select( p => string.Join( " ", p ) ) );

                using( var banco = new SQLiteConnection( Path.Combine( app.Pasta, "fenlevia.db3" ) ) )
                {
                    var tabelas = banco.QueryScalars<string>( "SELECT name FROM sqlite_master WHERE type = 'table'" );
                    Assert.Contains( "atividade_lancamentos", tabelas );
                    Assert.Contains( "historicos_lotes", tabelas );
                    Assert.Contains( "images", tabelas );
                    Assert.Contains( "ordens_producao", tabelas );
                }
            }
        }

        [Fact]
        public async Task SincronizaEEntra()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();
                Assert.True( app.Toast( AppResources.LoginSucceded ) );
            }
        }
    }
}
