/*
 * UI tests of access to the app: each one builds an Aplicativo, starts it, usually syncs, and then
 * drives the login page, the menu and the home page through Ui. They check what a logged-out user,
 * a user with planning permission and a user without it can see and open. Each test owns its app
 * in a using block, so it ends before the next test starts. Results are read from the visible
 * page, from the menu page, from the resolved IAuthService and from the lines the app writes to
 * Saida.
 */
using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Plugins;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Tests.Apoio;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Views;
using FENLEVIA.App.Views.List;
using Xamarin.Forms;
using Xunit;

namespace FENLEVIA.App.Tests
{
    public class AcessoTests
    {
        /// <summary>
        /// Tiles the home page shows to every logged-in user; the test that switches users expects
        /// them for both users.
        /// </summary>
        private static readonly string[] BlocosDeTodos = { AppResources.MenuLancamentoAtividade, AppResources.MenuListaLotes, AppResources.MenuListaLancamentos };

        /// <summary>
        /// Planning tiles, shown only to a user with planning permission: the first user sees them,
        /// the second user sees none of them.
        /// </summary>
        private static readonly string[] BlocosDoPlanejamento = { AppResources.MenuListaPlanejamentos, AppResources.MenuLancamentoPlanejamento, AppResources.MenuListaLancamentosPlanejamentosRealiados };

        [Fact]
        public async Task EntraComUmUsuarioSincronizadoEVeOInicioDoSeuPerfilEONomeNoMenu()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                app.Iniciar();
                // The login page is awaited only after the sync has run, and the credentials typed
                // below are expected to work after it.
                await app.Sincronizar();
                await Ui.Esperar( () => Ui.Visivel is LoginPage );

                // The email has surrounding spaces and different letter case, yet login must still
                // succeed, so the app's matching has to accept both.
                Ui.Escrever( AppResources.PlaceHolderEmail, " Ana@Viveiro.test " );
                Ui.Escrever( AppResources.PlaceHolderPassword, "senha123" );
                Ui.Tocar( AppResources.LoginTitle );

                await app.EsperarToast( AppResources.LoginSucceded );
                // Waiting for the last planning tile makes sure the home page is fully built
                // before the tile assertions run.
                await Ui.Esperar( () => Ui.Visivel is HomePage && Ui.Mostra( AppResources.MenuListaLancamentosPlanejamentosRealiados ) );
                // Passing the tile name as the message makes a failure name the missing tile.
                Assert.All( BlocosDeTodos.Concat( BlocosDoPlanejamento ), bloco => Assert.True( Ui.Mostra( bloco ), bloco ) );
                Assert.False( Ui.Mostra( AppResources.MenuLogin ) );

                Assert.True( Ui.Mostra( "Ana Souza", App.MenuPage ) );
                Assert.True( App.MenuPage.LogadoStackLayout.IsVisible );
                Assert.True( Ui.Mostra( AppResources.MenuSair, App.MenuPage ) );
                Assert.True( Ui.Mostra( AppResources.LancamentosPlanejamentosRealizados, App.MenuPage ) );

                var sessao = Resolver.Resolve<IAuthService>();
                // The session ids are read back from IAuthService after a successful login; both
                // are expected to be "1".
                Assert.Equal( "1", sessao.UserId );
                Assert.Equal( "1", sessao.EmpresaId );
            }
        }

        [Fact]
        public async Task SemEmailSemSenhaOuComASenhaErradaNaoEntra()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                app.Iniciar();
                await app.Sincronizar();
                await Ui.Esperar( () => Ui.Visivel is LoginPage );

                // Tapping login on an empty form must complain about the email first; the password
                // message comes only once an email is typed.
                Ui.Tocar( AppResources.LoginTitle );
                await app.EsperarToast( AppResources.InformeEmail );

                Ui.Escrever( AppResources.PlaceHolderEmail, "ana@viveiro.test" );
                Ui.Tocar( AppResources.LoginTitle );
                await app.EsperarToast( AppResources.InformeSenha );

                Ui.Escrever( AppResources.PlaceHolderPassword, "senha124" );
                Ui.Tocar( AppResources.LoginTitle );
                // A wrong password gives an alert, not a toast.
                await app.EsperarAlerta( AppResources.FalhaAoEntrar );

                // After the failed login the password entry must be cleared while the page stays
                // on LoginPage.
                var senha = Ui.Elementos( Ui.Visivel ).OfType<Entry>().Single( e => e.Placeholder == AppResources.PlaceHolderPassword );
                Assert.Equal( string.Empty, senha.Text );
                Assert.IsType<LoginPage>( Ui.Visivel );
                Assert.False( Resolver.Resolve<IAuthService>().IsAuthenticated );
                // Saida records each toast as "toast: " plus its text, so this proves no success
                // toast was shown at any point.
                Assert.DoesNotContain( "toast: " + AppResources.LoginSucceded, app.Saida );
            }
        }

        [Fact]
        public async Task SaiPeloMenuEOutroUsuarioEntraNumMenuENumInicioRefeitos()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();
                await Ui.Esperar( () => Ui.Mostra( AppResources.MenuListaLancamentosPlanejamentosRealiados ) );

                await Ui.Menu( AppResources.MenuSair );

                await app.EsperarToast( AppResources.LogoutSucceded );
                await Ui.Esperar( () => Ui.Visivel is LoginPage );
                Assert.False( Resolver.Resolve<IAuthService>().IsAuthenticated );
                // After logout the logged-in section of the menu is hidden, and only items such as
                // sync stay visible.
                Assert.False( App.MenuPage.LogadoStackLayout.IsVisible );
                Assert.False( Ui.Mostra( AppResources.MenuSair, App.MenuPage ) );
                Assert.False( Ui.Mostra( AppResources.MenuListaLancamentos, App.MenuPage ) );
                Assert.True( Ui.Mostra( AppResources.MenuSincronizacao, App.MenuPage ) );

                // Bruno has no planning permission: neither the planning tiles nor its menu item.
                await app.Entrar( "bruno@viveiro.test", "senha123" );
                await Ui.Esperar( () => Ui.Mostra( AppResources.MenuListaLancamentos ) );
                Assert.All( BlocosDeTodos, bloco => Assert.True( Ui.Mostra( bloco ), bloco ) );
                // The second user lacks planning permission, so every planning tile must be
                // absent.
                Assert.All( BlocosDoPlanejamento, bloco => Assert.False( Ui.Mostra( bloco ), bloco ) );
                Assert.True( Ui.Mostra( "Bruno Lima", App.MenuPage ) );
                Assert.False( Ui.Mostra( "Ana Souza", App.MenuPage ) );
                Assert.True( Ui.Mostra( AppResources.MenuListaLancamentos, App.MenuPage ) );
                Assert.False( Ui.Mostra( AppResources.LancamentosPlanejamentosRealizados, App.MenuPage ) );
            }
        }

        [Fact]
        public async Task CadaItemDoMenuAbreSuaTela()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();

                await Ui.Menu( AppResources.MenuListaLancamentos );
                await Ui.Esperar( () => Ui.Visivel is SingleSelectableLancamentoListPage && Ui.Visivel.Title == AppResources.MenuListaLancamentos );

                await Ui.Menu( AppResources.LancamentosPlanejamentosRealizados );
                await Ui.Esperar( () => Ui.Visivel is SingleSelectableLancamentoListPage && Ui.Visivel.Title == AppResources.LancamentosPlanejamentosRealizados );

                await Ui.Menu( AppResources.MenuSincronizacao );
                await Ui.Esperar( () => Ui.Visivel is SincronizePage );

                await Ui.Menu( AppResources.MenuConfiguracao );
                await Ui.Esperar( () => Ui.Visivel is ConfigPage );

                await Ui.Menu( AppResources.MenuHome );
                await Ui.Esperar( () => Ui.Visivel is HomePage && Ui.Mostra( AppResources.MenuLancamentoAtividade ) );
                // Opening Home from the menu leaves exactly one page on the navigation stack.
                Assert.Single( App.NavigationPage.Navigation.NavigationStack );
            }
        }

        [Fact]
        public async Task OMenuLevaPrimeiroAConfiguracaoEDepoisAoLogin()
        {
            // An app built without ComServidor().Configurado() starts on ConfigPage, pushed over
            // HomePage.
            using( var app = new Aplicativo() )
            {
                app.Iniciar();
                await Ui.Esperar( () => Ui.Visivel is ConfigPage );
                await App.NavigationPage.PopAsync();
                await Ui.Esperar( () => Ui.Visivel is HomePage );

                // While the app is unconfigured, Home and Sync in the menu both lead back to
                // ConfigPage.
                await Ui.Menu( AppResources.MenuHome );
                await Ui.Esperar( () => Ui.Visivel is ConfigPage );
                await App.NavigationPage.PopAsync();
                await Ui.Esperar( () => Ui.Visivel is HomePage );

                await Ui.Menu( AppResources.MenuSincronizacao );
                await Ui.Esperar( () => Ui.Visivel is ConfigPage );
                // Saida logs each shown page as "page: " plus its name; neither the sync page nor
                // the login page may ever appear.
                Assert.DoesNotContain( app.Saida, l => l.StartsWith( "page: SincronizePage" ) || l.StartsWith( "page: LoginPage" ) );
            }

            // Once configured and synced but logged out, Home from the menu leads to LoginPage
            // instead.
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                app.Iniciar();
                await app.Sincronizar();
                await Ui.Esperar( () => Ui.Visivel is LoginPage );
                await Ui.Menu( AppResources.MenuConfiguracao );
                await Ui.Esperar( () => Ui.Visivel is ConfigPage );

                await Ui.Menu( AppResources.MenuHome );
                await Ui.Esperar( () => Ui.Visivel is LoginPage );
                // Going Home from ConfigPage leaves exactly three pages on the stack, with
                // LoginPage on top.
                Assert.Equal( 3, App.NavigationPage.Navigation.NavigationStack.Count );
            }
        }
    }
}
