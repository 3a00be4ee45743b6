/*
 * Tests the app's sync flow end to end against a stubbed server. The flows are a first download
 * that fills the local tables and marks each step on the sync page, an upload of saved activity
 * entries and lot history notes with their photos, and what is left behind when the server refuses
 * a step or cannot be reached. Each test seeds server answers before starting, runs the sync and
 * then checks the page, the toasts, the request bodies the server received and the SQLite tables.
 * The helpers at the end save records through resolved services and open the database for direct
 * queries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Plugins;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Tests.Apoio;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using FENLEVIA.App.Views;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace FENLEVIA.App.Tests
{
    /// <summary>
    /// The tests keep no instance state, and each one disposes its app when its using block ends,
    /// so no test depends on the order the tests run in.
    /// </summary>
    public class SincronizacaoTests
    {
        /// <summary>Each list the sync downloads and the local table that keeps its rows.</summary>
        private static readonly (string Caminho, string Tabela)[] Listas =
        {
            ( "alvos", "alvos" ), ( "alvos/avaliacoes", "alvos_avaliacoes" ), ( "atividades", "atividades" ),
            ( "atividades/mefs", "atividades_mefs" ), ( "atividades/funcionarios", "atividade_funcionarios" ),
            ( "atividades/grupos", "atividade_grupo" ), ( "atividades/grupos/funcionarios", "atividade_grupo_funcionarios" ),
            ( "atividades/grupos/mefs", "atividades_grupo_mefs" ), ( "ciclosprodutivos", "ciclos_produtivos" ),
            ( "ciclosprodutivos/produtos", "ciclos_produtivos_produto" ), ( "ciclosprodutivos/estagios", "estagios" ),
            ( "descartes/motivos", "descarte_motivos" ), ( "empresas", "empresas" ), ( "funcionarios", "funcionarios" ),
            ( "mefs", "mefs" ), ( "situacoes", "situacao" ), ( "status", "status" ), ( "localizacoes", "localizacao" ),
            ( "localizacoes/sub", "localizacao_sub" ), ( "localizacoes/especifica", "localizacao_especifica" ),
            ( "produtos", "produtos" ), ( "produtos/composicao", "produtos_composicao" ),
            ( "produtos/poratividadev2", "produtos_poratividade" ), ( "produtos/resultadodecolheita", "produtos_resultado_colheita" ),
            ( "produtos/comercial", "produtos_comercial" ), ( "planejamento", "planejamentos" ), ( "requisicao/get", "requisicoes" ),
            ( "ordemproducao", "ordens_producao" ), ( "lotes", "lotes" ), ( "lotes/localizacoes", "lote_localizacao" ),
        };

        [Fact]
        public async Task BaixaCadaTabelaComUmaLinhaMarcadaPorEtapaEAbreOLogin()
        {
            // The app is built with a stub server and configured, but not yet started, so every
            // NoServidor answer below is in place before the first request.
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                var hoje = DateTime.Today;
                // The two plans differ in date, activity and lot, so the plans table must keep
                // both rows rather than one per day or per activity.
                app.NoServidor( "planejamento", new[] { new { Id = 500, Data = hoje, IdAtividade = 1, IdLote = 100 }, new { Id = 501, Data = hoje.AddDays( 3 ), IdAtividade = 3, IdLote = 101 } } );
                // Of each activity type the sync asks for by name, and one of a type it does not (the plans' set).
                app.NoServidor( "produtos/poratividadev2", new object[]
                {
                    new { Id = "pa1", IdProduto = 10, TipoAtividade = "Plantio" }, new { Id = "pa2", IdProduto = 10, TipoAtividade = "Descarte" },
                    new { Id = "pa3", IdProduto = 10, TipoAtividade = "AlteracaoEstagio" }, new { Id = "pa4", IdProduto = 20, TipoAtividade = "Normal" },
                    new { Id = "pa5", IdProduto = 20, TipoAtividade = "Colheita" }
                } );
                // Most of the lists below get one row, so their tables must hold exactly that id
                // after the run, as checked against Listas further down.
                app.NoServidor( "produtos/composicao", new[] { new { Id = 1, IdProduto = 10, IdProdutoCompoe = 20, Quantidade = 2 } } );
                app.NoServidor( "produtos/resultadodecolheita", new[] { new { Id = 1, IdProduto = 10, IdProdutoResultadoColheita = 20 } } );
                app.NoServidor( "produtos/comercial", new[] { new { Id = 1, IdGrupoDeProdutoComercial = 3, IdProdutoComercial = 10, Padrao = true } } );
                app.NoServidor( "ordemproducao", new[] { new { Id = "op1", IdOC = 70, Empresa = 1, IdProduto = 10, QuantidadeSaldo = 50, DataEntrega = hoje.AddDays( 5 ) } } );
                app.NoServidor( "requisicao/get", new[] { new { Id = 1, Data = hoje, IdFuncionario = 1, Empresa = 1 } } );
                app.NoServidor( "atividades/grupos", new[] { new { Id = "g1", IdGrupo = 1, Descricao = "Equipe 1" } } );
                app.NoServidor( "atividades/grupos/funcionarios", new[] { new { Id = "gf1", IdGrupoAtividade = 1, IdFuncionario = 1 } } );
                app.NoServidor( "atividades/grupos/mefs", new[] { new { Id = "gm1", IdGrupoAtividade = 1, IdMef = 1 } } );
                // The Id here is the string "7", yet the assertion further down reads IdColuna
                // back as the integer 7, so the stored column and type differ from what the server
                // sends.
                app.NoServidor( "atividades/colunaspersonalizadas", new[] { new { Id = "7", NomeColuna = "Temperatura", IdAtividade = 1 } } );
                // This answer is raw JSON text rather than an object, and its prefix is checked
                // against ConfigListaExibicao after the run.
                app.NoServidor( "config/listalotedescricaoexibicao", "[{\"Propriedade\":\"NrLote\",\"PropriedadePrefix\":\"Lote: \"}]" );
                // A single object rather than an array, since its Status "1,2" is later read back
                // from Settings.SituacaoStatusEstoque as one value.
                app.NoServidor( "config/situacaostatusestoque", new { Situacao = "1", Status = "1,2" } );
                CrossSettings.Current.AddOrUpdateValue( "Settings_Expedicao", true );

                // Never synced: the start opens the sync page.
                app.Iniciar();
                // The page is captured here because after the sync the visible page becomes the
                // login page, and the step rows are read from this instance.
                await Ui.Esperar( () => Ui.Visivel is SincronizePage );
                var pagina = (SincronizePage)Ui.Visivel;
                await app.Sincronizar();

                Assert.True( app.Toast( AppResources.SyncingComplete ) );
                await Ui.Esperar( () => Ui.Visivel is LoginPage );

                var banco = Banco();
                // For each downloaded list, the ids the server sent must equal the table's ids,
                // both sorted ordinally. Storage order does not matter, but missing, extra or
                // duplicate rows fail the check. For example, all five rows of
                // produtos/poratividadev2 must be present, including the Normal and Colheita
                // types.
                foreach( var (caminho, tabela) in Listas )
                    Assert.Equal( Ids( app.DoServidor( caminho ) ), banco.QueryScalars<string>( $"SELECT Id FROM {tabela}" ).OrderBy( i => i, StringComparer.Ordinal ) );
                // This table is checked on its own because its key column is IdColuna, not the Id
                // column that the loop over Listas queries.
                Assert.Equal( new[] { 7 }, banco.QueryScalars<int>( "SELECT IdColuna FROM colunas_personalizadas" ) );
                // The count must be exactly three, not just at least one.
                Assert.Equal( 3, banco.ExecuteScalar<int>( "SELECT count(*) FROM permissoes WHERE IdFuncionario = 1" ) );
                Assert.Equal( "Lote: ", ConfigListaExibicao.ListaConfigLote.Single( c => c.Propriedade == "NrLote" ).PropriedadePrefix );
                Assert.Equal( "1,2", Settings.SituacaoStatusEstoque.Status );

                // One row per step, in the order of the run, each with its mark.
                var linhas = pagina.StackLayoutSync.Children.OfType<StackLayout>().Select( l => l.Children.OfType<Grid>().Single() ).ToList();
                // The comparison is a sequence equality, so the steps' order and count both have
                // to match this list label for label.
                Assert.Equal( new[]
                {
                    AppResources.SyncLancamentoAtividadeOnline, AppResources.SyncLancamentoAtividade, AppResources.SyncHistoricoLote,
                    AppResources.SyncConfig, AppResources.SyncAlvo, AppResources.SyncAlvoAvaliacao, AppResources.SyncAtividade,
                    AppResources.SyncAtividadeMef, AppResources.SyncAtividadeFuncionario, AppResources.SyncAtividadeGrupo,
                    AppResources.SyncAtividadeGrupoFuncionario, AppResources.SyncAtividadeGrupoFuncionarioMef, AppResources.SyncCicloProdutivo,
                    AppResources.SyncCicloProdutivoProduto, AppResources.SyncEstagio, AppResources.SyncDescarteMotivo, AppResources.SyncEmpresa,
                    AppResources.SyncFuncionario, AppResources.SyncMef, AppResources.SyncSituacao, AppResources.SyncStatus,
                    AppResources.SyncLocalizacao, AppResources.SyncLocalizacaoSub, AppResources.SyncLocalizacaoEspecifica, AppResources.SyncProduto,
                    AppResources.SyncProdutoComposicao, AppResources.SyncProdutoAtividadePlantio, AppResources.SyncProdutoAtividadeDescarte,
                    AppResources.SyncProdutoAtividadeEstagio, AppResources.SyncProdutoAtividadePersonalizada, AppResources.SyncProdutoAtividadePlanejamentos,
                    AppResources.SyncProdutoColheita, AppResources.SyncProdutoComercial, AppResources.SyncPlanejamento, AppResources.SyncRequisicoes,
                    AppResources.SyncOrdemProducao, AppResources.SyncColunasPersonalizadas, AppResources.SyncLote, AppResources.SyncLocalizacaoLote
                }, linhas.Select( g => g.Children.OfType<Label>().Single( l => Grid.GetColumn( l ) == 1 ).Text ) );
                // Column 0 of each row grid holds the mark and column 1 holds the label. Single()
                // also requires exactly one label in each of those columns.
                Assert.All( linhas, g => Assert.Equal( FontAwesome.CheckSquare, g.Children.OfType<Label>().Single( l => Grid.GetColumn( l ) == 0 ).Text ) );
            }
        }

        [Fact]
        public async Task EnviaOsLancamentosComFotosEOsHistoricosDeLoteEApagaOsLocais()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                // No Plantio products: each sync still replaces the others.
                app.NoServidor( "produtos/poratividadev2", new[] { new { Id = "pa2", IdProduto = 10, TipoAtividade = "Descarte" } } );
                // Before this point the app has already finished one sync, so the entry and the
                // note below are created after that download and are only sent by the run that
                // follows.
                await app.IniciarSincronizadoELogado();
                var lancamento = await SalvarLancamento();
                var fotoLancamento = await TirarFoto( lancamento.Id );
                var historico = new LoteHistorico { Id = Guid.NewGuid().ToString(), IdLote = 100, Historico = "Folhas amareladas" };
                await Resolver.Resolve<ILoteHistoricoService>().UpsertAsync( historico );
                var fotoHistorico = await TirarFoto( historico.Id );

                // The output count is noted so that the later toast check only looks at lines
                // written by this run.
                var inicio = app.Saida.Count;
                await app.Sincronizar();

                // The first sync's page, gone, does not end this one again.
                Assert.Equal( 1, app.Saida.Skip( inicio ).Count( l => l == "toast: " + AppResources.SyncingComplete ) );
                // The run ends on the home page, not the login page, since this app was already
                // logged in.
                await Ui.Esperar( () => Ui.Visivel is HomePage );

                var imagens = app.DoServidor( "imagens/post" );
                // The sequence equality also fixes the order: the entry's photo is posted before
                // the note's photo.
                Assert.Equal( new[] { fotoLancamento.Id, fotoHistorico.Id }, imagens.Select( i => (string)i[ "Id" ] ) );
                // The upload carries the file's bytes encoded as Base64, compared here with the
                // first posted image.
                Assert.Equal( Convert.ToBase64String( File.ReadAllBytes( fotoLancamento.Path ) ), (string)imagens[ 0 ][ "ContentBase64" ] );

                // Single() requires exactly one entry posted, so a duplicate send of the same
                // entry fails here.
                var enviado = (JObject)app.DoServidor( "atividades/lancamentosv3" ).Single();
                Assert.Equal( lancamento.Id, (string)enviado[ "Id" ] );
                Assert.Equal( 1, (int)enviado[ "IdAtividade" ] );
                Assert.Equal( 100, (int)enviado[ "AtividadeLancamentoLotes" ].Single()[ "IdLote" ] );
                Assert.Equal( fotoLancamento.Id, (string)enviado[ "Images" ].Single()[ "Id" ] );
                // Together with the EndsWith check below, this means the sent observation is the
                // typed note with a user tag placed before it.
                Assert.Contains( "Ana Souza (ana@viveiro.test)", (string)enviado[ "Observacao" ] );
                Assert.EndsWith( "Adubação de cobertura", (string)enviado[ "Observacao" ] );

                var nota = (JObject)app.DoServidor( "historicos/post" ).Single();
                Assert.Equal( historico.Id, (string)nota[ "Id" ] );
                Assert.Equal( "Folhas amareladas", (string)nota[ "Historico" ] );
                // The image's id is the number the server answered for it.
                Assert.Equal( 2, (int)nota[ "Images" ].Single()[ "IdHangFire" ] );

                var banco = Banco();
                // After a successful upload, the entry, its lot and location rows, the images and
                // the history notes are all deleted locally.
                foreach( var tabela in new[] { "atividade_lancamentos", "atividade_lancamento_lotes", "atividade_lancamento_localizacoes", "images", "historicos_lotes" } )
                    Assert.Equal( 0, banco.ExecuteScalar<int>( $"SELECT count(*) FROM {tabela}" ) );
            }
        }

        [Fact]
        public async Task EtapaRecusadaMostraSuaFalhaENaoRodaNadaDepois()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                // The products path answers with an Errors object instead of a list, which is the
                // refusal this test follows.
                app.NoServidor( "produtos", new { Errors = new[] { "produtos indisponíveis" } } );
                var pedidos = new StringWriter();
                // The request log is wrapped with TextWriter.Synchronized so that writes coming
                // from different threads do not corrupt the shared StringWriter.
                app.Servidor.Log = TextWriter.Synchronized( pedidos );
                app.Iniciar();
                await Ui.Esperar( () => Ui.Visivel is SincronizePage );
                var pagina = (SincronizePage)Ui.Visivel;
                // Setting this to null serves as a marker: it only becomes non-null again once the
                // run re-reads the display settings.
                ConfigListaExibicao.ListaConfigLote = null;

                await app.Sincronizar();

                // A failed step's label is its step name, then " - ", then the failure text.
                Assert.True( Ui.Mostra( AppResources.SyncProduto + " - " + AppResources.SyncFailed, pagina ) );
                // The run is over once it re-reads the display settings, which it does when the download stops.
                await Ui.Esperar( () => ConfigListaExibicao.ListaConfigLote != null );
                await Ui.Esperar( () => pedidos.ToString().Contains( "GET produtos 400" ) );
                // The log must end with the refused products request, so no other request followed
                // it.
                Assert.EndsWith( "GET produtos 400", pedidos.ToString().Trim() );
                Assert.False( Ui.Mostra( AppResources.SyncProdutoComposicao, pagina ) );
                Assert.False( app.Toast( AppResources.SyncingComplete ) );
                // The run does not move to the login page after a failure.
                Assert.Same( pagina, Ui.Visivel );

                // The steps before it kept their rows; the ones after it are left as they were.
                var banco = Banco();
                // Two employee rows show that the steps before the products step were saved. An
                // empty lots table shows the later steps never ran.
                Assert.Equal( 2, banco.ExecuteScalar<int>( "SELECT count(*) FROM funcionarios" ) );
                Assert.Equal( 0, banco.ExecuteScalar<int>( "SELECT count(*) FROM lotes" ) );
                // The failure is kept on the sync service after the run, which is what the newly
                // built page below relies on.
                Assert.True( Resolver.Resolve<ISyncService>().LastSyncFailed );
                // The sync page, opened again, names the failed step.
                Assert.True( Ui.Mostra( AppResources.SyncProduto, new SincronizePage() ) );
            }
        }

        [Fact]
        public async Task SincronizacaoQueComecaSozinhaEParaAntesDeRodarDeixaTocarDeNovo()
        {
            // The server is out of reach.
            using( var app = new Aplicativo().Configurado() )
            {
                app.Iniciar();
                await Ui.Esperar( () => Ui.Visivel is SincronizePage );
                // The sync page that the configuration opens once the contract check has passed.
                await App.NavigatePushAsync( new SincronizePage( true ) );
                // The automatic start that this page triggers stops with the no-connection alert
                // before running any step.
                await app.EsperarAlerta( AppResources.SemConexao );

                Ui.Tocar( AppResources.ButtonSincronizar );
                // The alerts are counted by their suffix, so reaching two proves the button starts
                // a new attempt after the automatic one stopped.
                await Ui.Esperar( () => FormsPlatform.Alerts.Count( a => a.EndsWith( ": " + AppResources.SemConexao ) ) == 2 );
            }
        }

        /// <summary>
        /// Each case refuses one upload path and names the step label and the local table that must
        /// survive the refusal.
        /// </summary>
        [Theory]
        [InlineData( "atividades/lancamentosv3", nameof( AppResources.SyncLancamentoAtividade ), "atividade_lancamentos" )]
        [InlineData( "historicos/post", nameof( AppResources.SyncHistoricoLote ), "historicos_lotes" )]
        public async Task EnvioRecusadoGuardaOsRegistrosEAsFotosLocais( string caminho, string etapa, string tabela )
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();
                var lancamento = await SalvarLancamento();
                await TirarFoto( lancamento.Id );
                var historico = new LoteHistorico { Id = Guid.NewGuid().ToString(), IdLote = 100, Historico = "Folhas amareladas" };
                await Resolver.Resolve<ILoteHistoricoService>().UpsertAsync( historico );
                await TirarFoto( historico.Id );
                // The refusal is set only after the first sync and login, so only the upload in
                // the run below meets it.
                app.NoServidor( caminho, new { Errors = new[] { "recusado" } } );

                await app.Sincronizar();

                // The label is looked up by resource name because attribute arguments must be
                // compile-time constants. nameof can give that constant, but an AppResources
                // property value cannot.
                Assert.True( Ui.Mostra( AppResources.ResourceManager.GetString( etapa ) + " - " + AppResources.SyncFailed ) );
                var banco = Banco();
                // Only the record whose upload was refused is checked, so the id is picked by the
                // table under test.
                var id = tabela == "historicos_lotes" ? historico.Id : lancamento.Id;
                // Exactly one row, the refused record itself, must remain in that table.
                Assert.Equal( new[] { id }, banco.QueryScalars<string>( $"SELECT Id FROM {tabela}" ) );
                // The record's single photo is kept too. The id is passed as a query parameter,
                // not written into the SQL.
                Assert.Equal( 1, banco.ExecuteScalar<int>( "SELECT count(*) FROM images WHERE IdVinculo = ?", id ) );
            }
        }

        /// <summary>
        /// An ended entry of "Adubação" on lot 100, saved as the entry form saves it: its view model
        /// mapped to the DTO and handed to the service.
        /// </summary>
        private static async Task<AtividadeLancamentoViewModel> SalvarLancamento()
        {
            // EmAndamento false and a final hour of 10:00 make this an ended entry rather than one
            // still running.
            var vm = new AtividadeLancamentoViewModel
            {
                Id = Guid.NewGuid().ToString(),
                Atividade = await Resolver.Resolve<IAtividadeService>().GetByIdAsync( 1 ),
                Observacao = "Adubação de cobertura",
                HoraFinal = new TimeSpan( 10, 0, 0 ),
                EmAndamento = false
            };
            // The lot must be marked as selected and carries a moved quantity of 500.
            vm.AtividadeLancamentoLotes.Add( new AtividadeLancamentoLoteViewModel
            {
                Lote = await Resolver.Resolve<ILoteService>().GetFullByIdAsync( 100 ),
                IsSelected = true,
                QuantidadeMovimento = 500
            } );
            // The view model is mapped with the static AutoMapper Mapper, so the mapping
            // configuration has to be set up before this call.
            await Resolver.Resolve<IAtividadeLancamentoService>().SaveAtividadeLancamento( Mapper.Map<AtividadeLancamentoViewModel, AtividadeLancamentoDTO>( vm ) );
            // The view model is returned so callers can use its Id as the link for photos and in
            // the assertions.
            return vm;
        }

        /// <summary>A photo linked to the record, taken as the pages take it.</summary>
        private static async Task<MPImage> TirarFoto( string idVinculo )
        {
            var imagens = Resolver.Resolve<IImageService>();
            // The photo is linked to the record through idVinculo, the same value that the images
            // table's IdVinculo column is queried by in the refusal test.
            await Imagem.TakePicture( imagens, Resolver.Resolve<IFileService>(), idVinculo, Resolver.Resolve<IDeviceActionService>(), Resolver.Resolve<ISettings>() );
            // Single() requires the record to have exactly one linked image, so calling this twice
            // for the same id would throw.
            return ( await imagens.GetByIdVinculoAsync( idVinculo ) ).Single();
        }

        /// <summary>
        /// The queries use the connection from the app's SQL service, which lets the tests read
        /// tables directly instead of going through the app's services.
        /// </summary>
        private static SQLiteConnection Banco() => Resolver.Resolve<ISqlService>().GetConnection();

        /// <summary>
        /// Ids are read as strings and sorted ordinally to match the table side of the check. A
        /// numeric id becomes text, so "10" sorts before "9"; because both sides are sorted the
        /// same way, the comparison still holds.
        /// </summary>
        private static IEnumerable<string> Ids( JArray linhas ) => linhas.Select( l => (string)l[ "Id" ] ).OrderBy( i => i, StringComparer.Ordinal );
    }
}
