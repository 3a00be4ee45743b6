using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Desktop;
using FENLEVIA.App.Desktop.Services;
using FENLEVIA.App.Plugins;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Server;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Views;
using Plugin.Settings;
using Xamarin.Forms;

[assembly: Xunit.CollectionBehavior( DisableTestParallelization = true )]

namespace FENLEVIA.App.Tests.Apoio
{
    /// <summary>
    /// One run of the app as a user starts it, on its own data folder, optionally beside the
    /// server's replacement serving a copy of the test data.
    /// </summary>
    public sealed class Aplicativo : IDisposable
    {
        private readonly List<string> _saida = new List<string>();

        public Aplicativo()
        {
            Pasta = Path.Combine( Path.GetTempPath(), "fenlevia-teste-" + Guid.NewGuid().ToString( "N" ) );
            Directory.CreateDirectory( Pasta );
            Environment.SetEnvironmentVariable( "FENLEVIA_APP_DATA", Pasta );
            FormsPlatform.Output += Registrar;
        }

        /// <summary>The app's data folder.</summary>
        public string Pasta { get; }

        public Servidor Servidor { get; private set; }

        public App App { get; private set; }

        /// <summary>What the program printed: pages, alerts, toasts and loading texts.</summary>
        public List<string> Saida
        {
            get { lock( _saida ) return _saida.ToList(); }
        }

        /// <summary>Starts the server's replacement on a copy of Dados/servidor.</summary>
        public Aplicativo ComServidor()
        {
            var dados = Path.Combine( Pasta, "servidor" );
            var origem = Path.Combine( AppContext.BaseDirectory, "Dados", "servidor" );
            foreach( var arquivo in Directory.GetFiles( origem, "*.json", SearchOption.AllDirectories ) )
            {
                var destino = Path.Combine( dados, Path.GetRelativePath( origem, arquivo ) );
                Directory.CreateDirectory( Path.GetDirectoryName( destino ) );
                File.Copy( arquivo, destino );
            }

            Servidor = Servidor.Start( 0, dados );
            return this;
        }

        /// <summary>Writes the rows that the server's replacement serves for this path (e.g. "planejamento").</summary>
        public void NoServidor( string caminho, object linhas )
        {
            var arquivo = Path.Combine( Servidor.Data.Root, caminho + ".json" );
            Directory.CreateDirectory( Path.GetDirectoryName( arquivo ) );
            File.WriteAllText( arquivo, Newtonsoft.Json.JsonConvert.SerializeObject( linhas ) );
        }

        /// <summary>What the server's replacement holds for this path, e.g. the entries it received.</summary>
        public Newtonsoft.Json.Linq.JArray DoServidor( string caminho )
        {
            var arquivo = Path.Combine( Servidor.Data.Root, caminho + ".json" );
            return File.Exists( arquivo ) ? Newtonsoft.Json.Linq.JArray.Parse( File.ReadAllText( arquivo ) ) : new Newtonsoft.Json.Linq.JArray();
        }

        /// <summary>
        /// The settings of a device whose configuration passed the contract check, pointing at the
        /// server's replacement. Tests begin behind that check.
        /// </summary>
        public Aplicativo Configurado()
        {
            CrossSettings.Current.AddOrUpdateValue( "Setttings_ContractKey", "contrato-teste" );
            CrossSettings.Current.AddOrUpdateValue( "Setttings_ConnectionString", "conexao-teste" );
            CrossSettings.Current.AddOrUpdateValue( "Setttings_Host", Servidor?.Host ?? "http://127.0.0.1:9" );
            return this;
        }

        public App Iniciar()
        {
            App = Desktop.Program.Start();
            return App;
        }

        /// <summary>Starts the app, synchronises from the server's replacement and logs in.</summary>
        public async Task<Aplicativo> IniciarSincronizadoELogado( string email = "ana@viveiro.test" )
        {
            Iniciar();
            await Sincronizar();
            await Entrar( email, "senha123" );
            return this;
        }

        /// <summary>Runs a sync from its page, as the side menu opens it, and waits for its end.</summary>
        public async Task Sincronizar()
        {
            if( !( Ui.Visivel is SincronizePage ) )
                await Ui.Menu( AppResources.MenuSincronizacao );
            await Ui.Esperar( () => Ui.Visivel is SincronizePage );
            var inicio = Saida.Count;
            var pagina = Ui.Visivel;
            Ui.Tocar( AppResources.ButtonSincronizar );
            Func<bool> concluida = () => Saida.Skip( inicio ).Contains( "toast: " + AppResources.SyncingComplete );
            // After its toast, a sync that ends well opens the login when nobody is logged in.
            await Ui.Esperar( () => concluida() && ( Ui.Visivel is LoginPage || Resolver.Resolve<IAuthService>().IsAuthenticated )
                                    || Saida.Skip( inicio ).Any( l => l.EndsWith( AppResources.SyncFailed ) ) || MostraFalha( pagina ), 60000 );
            // With someone logged in, the page leaves 200 ms after its toast (a pop, or the login after a
            // logout), which would take away a page opened meanwhile; nothing shows it, so that pause is waited out.
            if( concluida() && Resolver.Resolve<IAuthService>().IsAuthenticated )
                await Task.Delay( 500 );
        }

        /// <summary>
        /// A failed step is not printed: the sync page shows its row "step - SyncFailed". The sync's
        /// thread may be adding rows meanwhile; a look that meets such a change is a miss.
        /// </summary>
        private static bool MostraFalha( Page pagina )
        {
            try
            {
                return Ui.Elementos( pagina ).Any( e => Ui.Texto( e )?.EndsWith( " - " + AppResources.SyncFailed ) == true );
            }
            catch( Exception )
            {
                return false;
            }
        }

        public async Task Entrar( string email, string senha )
        {
            if( !( Ui.Visivel is LoginPage ) )
                await App.NavigatePushAsync( new LoginPage( null ) );
            await Ui.Esperar( () => Ui.Visivel is LoginPage );
            Ui.Escrever( AppResources.PlaceHolderEmail, email );
            Ui.Escrever( AppResources.PlaceHolderPassword, senha );
            Ui.Tocar( AppResources.LoginTitle );
            await Ui.Esperar( () => Ui.Visivel is HomePage && Resolver.Resolve<IAuthService>().IsAuthenticated );
        }

        /// <summary>The text of the loading overlay that shows, null when none does.</summary>
        public static string Carregando => ( (DeviceActionService)Resolver.Resolve<IDeviceActionService>() ).Loading;

        /// <summary>True when the program printed this toast.</summary>
        public bool Toast( string texto ) => Saida.Contains( "toast: " + texto );

        /// <summary>True when an alert with this message was shown.</summary>
        public bool Alerta( string mensagem ) => FormsPlatform.Alerts.Any( a => a.EndsWith( ": " + mensagem ) );

        public Task EsperarToast( string texto ) => Ui.Esperar( () => Toast( texto ) );

        public Task EsperarAlerta( string mensagem ) => Ui.Esperar( () => Alerta( mensagem ) );

        private void Registrar( string linha )
        {
            lock( _saida )
                _saida.Add( linha );
        }

        public void Dispose()
        {
            FormsPlatform.Output -= Registrar;
            Servidor?.Dispose();
            if( Resolver.IsSet )
                Resolver.Resolve<ISqlService>().GetConnection().Close();
            Environment.SetEnvironmentVariable( "FENLEVIA_APP_DATA", null );
            try
            {
                Directory.Delete( Pasta, true );
            }
            catch( IOException )
            {
            }
        }
    }
}
