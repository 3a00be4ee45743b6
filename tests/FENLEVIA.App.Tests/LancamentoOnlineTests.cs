using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Plugins;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Tests.Apoio;
using FENLEVIA.App.Views;
using FENLEVIA.App.Views.List;
using Newtonsoft.Json.Linq;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace FENLEVIA.App.Tests
{
    /// <summary>
    /// An entry of an activity with APPOnline (4 Irrigação) is sent at once by
    /// SincronizacaoLancamentoPage and its server job is followed.
    /// </summary>
    public class LancamentoOnlineTests
    {
        [Fact]
        public async Task LancamentoOnlineEEnviadoNaHoraESeuJobConcluidoOApagaDoAparelho()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();

                var inicio = app.Saida.Count;
                var id = await SalvarIrrigacaoDoLote100( app );

                await Ui.Esperar( () => Ui.Visivel is SincronizacaoLancamentoPage && Ui.Mostra( $"{AppResources.SyncStatus}: {JobStateName.Succeeded}" ) );
                await Ui.Esperar( () => app.Saida.Skip( inicio ).Contains( "toast: " + AppResources.SyncingComplete ) );
                var recebido = (JObject)app.DoServidor( "atividades/lancamentosOnline" ).Single();
                Assert.Equal( id, (string)recebido[ "Id" ] );
                Assert.Equal( 4, (int)recebido[ "IdAtividade" ] );
                Assert.Equal( 100, (int)recebido[ "AtividadeLancamentoLotes" ].Single()[ "IdLote" ] );
                Assert.Empty( Lancamentos( app ) );
            }
        }

        [Fact]
        public async Task JobQueFalhouGuardaOIdDoJobMostraAFalhaEParaASincronizacaoNaListaDosPendentes()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();
                // The job's state cannot be had at first: the page ends and the entry keeps its job id.
                app.NoServidor( "api/job/checkstatus", new { Errors = new[] { "fila indisponível" } } );

                var inicio = app.Saida.Count;
                var id = await SalvarIrrigacaoDoLote100( app );

                await Ui.Esperar( () => Ui.Visivel is SincronizacaoLancamentoPage && Ui.Mostra( "fila indisponível" ) );
                var idJob = (int)app.DoServidor( "api/job/jobs" ).Single()[ "Id" ];
                Assert.Equal( new[] { ( id, (int?)idJob ) }, Lancamentos( app ) );
                Assert.DoesNotContain( "toast: " + AppResources.SyncingComplete, app.Saida.Skip( inicio ) );

                // Then the job fails on the server.
                File.Delete( Path.Combine( app.Servidor.Data.Root, "api", "job", "checkstatus.json" ) );
                var jobs = app.DoServidor( "api/job/jobs" );
                var estados = JArray.Parse( (string)jobs[ 0 ][ "StateJSON" ] );
                estados.Add( new JObject { [ "Id" ] = 1, [ "JobId" ] = idJob, [ "Name" ] = "Failed", [ "Reason" ] = "lote bloqueado no servidor" } );
                jobs[ 0 ][ "StateName" ] = "Failed";
                jobs[ 0 ][ "StateId" ] = 1;
                jobs[ 0 ][ "StateJSON" ] = estados.ToString( Newtonsoft.Json.Formatting.None );
                app.NoServidor( "api/job/jobs", jobs );

                // A tap on it in the list of entries made opens its page again, which shows the failure.
                await Ui.Menu( AppResources.MenuListaLancamentos );
                await Ui.Esperar( () => Ui.Visivel is SingleSelectableLancamentoListPage );
                Assert.Equal( new[] { id }, Linhas() );
                Ui.Tocar( Ui.Elementos( Ui.Visivel ).OfType<ViewCell>().Single() );
                await Ui.Esperar( () => Ui.Visivel is SincronizacaoLancamentoPage && Ui.Mostra( "lote bloqueado no servidor" ) );
                Assert.True( Ui.Mostra( $"{AppResources.SyncStatus}: {JobStateName.Failed}" ) );
                Assert.Equal( new[] { ( id, (int?)idJob ) }, Lancamentos( app ) );

                // The next sync stops at its first step and lists the entries of failed jobs.
                await Ui.Menu( AppResources.MenuSincronizacao );
                await Ui.Esperar( () => Ui.Visivel is SincronizePage );
                Ui.Tocar( AppResources.ButtonSincronizar );
                await app.EsperarAlerta( AppResources.VerifiqueLancamentoComSincronizacaoOnlinePendentes );
                await Ui.Esperar( () => Ui.Visivel is SingleSelectableLancamentoListPage );
                Assert.Equal( new[] { id }, Linhas() );
                Assert.Single( app.DoServidor( "atividades/lancamentosOnline" ) );
                Assert.Empty( app.DoServidor( "atividades/lancamentosv3" ) );
                Assert.Equal( new[] { ( id, (int?)idJob ) }, Lancamentos( app ) );

                // A job still running keeps its entry as well, and the sync stops there again, ending once.
                jobs[ 0 ][ "StateName" ] = "Processing";
                app.NoServidor( "api/job/jobs", jobs );
                await app.Sincronizar();
                Assert.Empty( app.DoServidor( "atividades/lancamentosv3" ) );
                Assert.Equal( new[] { ( id, (int?)idJob ) }, Lancamentos( app ) );
                await Ui.Esperar( () => Ui.Visivel is SingleSelectableLancamentoListPage );
                Assert.Equal( 2, FormsPlatform.Alerts.Count( a => a.EndsWith( ": " + AppResources.VerifiqueLancamentoComSincronizacaoOnlinePendentes ) ) );
            }
        }

        /// <summary>
        /// From HomePage, as a user enters it: activity Irrigação, lot 100, worker Ana Souza, ✓.
        /// Gives the saved entry's Id.
        /// </summary>
        private static async Task<string> SalvarIrrigacaoDoLote100( Aplicativo app )
        {
            Ui.Tocar( AppResources.MenuLancamentoAtividade );
            await Ui.Esperar( () => Ui.Visivel is LancamentoAtividadePage );
            var formulario = (LancamentoAtividadePage)Ui.Visivel;
            // The activity's cell shows no text before an activity is chosen.
            Ui.Tocar( Ui.Elementos( formulario ).OfType<TextCell>().First() );
            await Ui.Esperar( () => Ui.Visivel != formulario && Ui.Mostra( "Irrigação" ) );
            Ui.Tocar( "Irrigação" );
            await Ui.Esperar( () => Ui.Visivel == formulario && Ui.Mostra( AppResources.SelecioneLoteProducao ) );

            Ui.Tocar( AppResources.SelecioneLoteProducao );
            await Ui.Esperar( () => Ui.Visivel is MultipleSelectableListLotePage && Ui.Mostra( "100" ) );
            // The row of lot 100 (its id is the row's first label).
            Ui.Tocar( Ui.ComTexto( "100" ).First() );
            Ui.Tocar( FontAwesome.Check );
            await Ui.Esperar( () => Ui.Visivel == formulario );

            Ui.Tocar( AppResources.SelecioneFuncionario );
            await Ui.Esperar( () => Ui.Visivel is MultipleSelectableListFuncionarioPage );
            Ui.Tocar( "Ana Souza" );
            Ui.Tocar( FontAwesome.Check );
            await Ui.Esperar( () => Ui.Visivel == formulario );

            var id = formulario.AtividadeLancamento.Id;
            Ui.Tocar( FontAwesome.Check );
            await app.EsperarToast( AppResources.SavedLancamentoAtividade );
            return id;
        }

        /// <summary>The entries that the rows of the visible list show.</summary>
        private static string[] Linhas() =>
            Ui.Elementos( Ui.Visivel ).OfType<ViewCell>().Select( c => ( (AtividadeLancamentoListItemDTO)c.BindingContext ).Id ).ToArray();

        /// <summary>The entries stored on the device, with their job ids.</summary>
        private static (string, int?)[] Lancamentos( Aplicativo app )
        {
            using( var banco = new SQLiteConnection( Path.Combine( app.Pasta, "fenlevia.db3" ) ) )
                return banco.Query<Linha>( "SELECT Id, IdJob FROM atividade_lancamentos" ).Select( l => ( l.Id, l.IdJob ) ).ToArray();
        }

        private class Linha
        {
            public string Id { get; set; }
            public int? IdJob { get; set; }
        }
    }
}
