/*
 * Drives the activity entry form through the simulated UI helpers (Ui, Scanner, FormsPlatform)
 * against a fake server, then checks what lands in the device's SQLite file and settings. Each
 * test builds its own Aplicativo inside a using block. Server data is seeded or edited before
 * IniciarSincronizadoELogado, because that call syncs it to the device and logs in. Pages are then
 * walked by tapping texts and waiting on predicates. Most of the private helpers capture the
 * visible form first and wait until that same page is visible again, so the next tap never lands
 * on a list page that is still open.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Plugins;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Tests.Apoio;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Views;
using FENLEVIA.App.Views.List;
using Plugin.Settings.Abstractions;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace FENLEVIA.App.Tests
{
    /// <summary>
    /// Entering an activity from HomePage, on the data that the sync stored: new entry, planned
    /// entry, the entry in progress, labels read by QR code and photos.
    /// </summary>
    public class LancamentoTests
    {
        /// <summary>
        /// Expects a normal entry to store one row for the last chosen activity, neither in
        /// progress nor planned, together with its child rows for workers, machines, lots, inputs
        /// and location. The in-progress setting must be cleared once the entry is saved.
        /// </summary>
        [Fact]
        public async Task LancaAtividadeEGravaOLancamentoComOsFilhos()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                // The custom column is seeded before the login sync so that it reaches the device
                // for activity 4. Its section is then looked for by its alias "Vazão", not by its
                // column name.
                app.NoServidor( "atividades/colunaspersonalizadas", new[] { new { Id = 1, NomeColuna = "Vazao", AliasColuna = "Vazão", TipoColuna = 0, IdAtividade = 4 } } );
                await app.IniciarSincronizadoELogado();

                var formulario = await AbrirFormulario( AppResources.MenuLancamentoAtividade );
                Assert.Equal( AppResources.TitleLancamentoAtividade, formulario.Title );
                // A custom column's section shows once, and only while its activity is chosen.
                await EscolherAtividade( "Irrigação" );
                // The same activity is chosen twice on purpose: Assert.Single below fails if
                // choosing it again adds its custom section a second time.
                await EscolherAtividade( "Irrigação" );
                Assert.Single( Secoes(), s => s.Title == "Vazão" );
                // Switching to another activity must drop the custom section that belonged to the
                // previous one.
                await EscolherAtividade( "Adubação" );
                Assert.DoesNotContain( Secoes(), s => s.Title == "Vazão" );
                // The activity's default worker, machine and input come with it.
                Assert.True( Ui.Mostra( "Bruno Lima" ) );
                Assert.True( Ui.Mostra( "Trator 01" ) );
                Assert.True( Ui.Mostra( "Adubo NPK" ) );

                // Adds a second worker next to the activity's default one, which is why the stored
                // workers below are ids 1 and 2.
                await EscolherNaLista( AppResources.TitleFuncionario, "Ana Souza" );
                // The lots at the chosen origin come selected.
                await EscolherNaLista( AppResources.TitleLocalizacaoOrigem, "Estufa A" );
                // Choosing the origin selects its lots asynchronously, so the test polls the lot
                // text. The trailing space in "Id: 100 " keeps an id such as 1000 from matching.
                await Ui.Esperar( () => formulario.AtividadeLancamento.DisplayTextLote?.StartsWith( "Id: 100 " ) == true );
                // Opens the input list and enters 3 as a quantity. The stored product row is
                // expected below as "20: -3", so the quantity is saved with a negative sign.
                TocarSecao( AppResources.TitleProduto );
                await Ui.Esperar( () => Ui.Visivel is MultipleSelectableListProdutoPage );
                Ui.Escrever( AppResources.Quantidade, "3" );
                Ui.Tocar( FontAwesome.Check );
                await Ui.Esperar( () => Ui.Visivel == formulario );
                // This check mark is tapped on the form, not on a list, so it saves the entry.
                Ui.Tocar( FontAwesome.Check );

                await app.EsperarToast( AppResources.SavedLancamentoAtividade );
                await Ui.Esperar( () => Ui.Visivel is HomePage );
                using( var banco = Banco( app ) )
                {
                    // IdAtividade 1 is asserted because Adubação was the last activity chosen; the
                    // flags show a finished, unplanned entry.
                    Assert.Equal( 1, banco.ExecuteScalar<int>( "SELECT COUNT(*) FROM atividade_lancamentos WHERE Id = ? AND IdAtividade = 1 AND EmAndamento = 0 AND LancamentoPlanejamento = 0", formulario.AtividadeLancamento.Id ) );
                    Assert.Equal( new[] { 1, 2 }, banco.QueryScalars<int>( "SELECT IdFuncionario FROM atividade_lancamento_funcionarios ORDER BY IdFuncionario" ) );
                    Assert.Equal( new[] { 1 }, banco.QueryScalars<int>( "SELECT IdMef FROM atividade_lancamento_mefs" ) );
                    // Lot id and moved quantity are cast and joined into one string, so each lot
                    // is compared with its quantity as a single value. For example, lot 100 moved
                    // 500 gives "100: 500".
                    Assert.Equal( new[] { "100: 500" }, banco.QueryScalars<string>( "SELECT IdLote || ': ' || CAST(QuantidadeMovimento AS INTEGER) FROM atividade_lancamento_lotes" ) );
                    Assert.Equal( new[] { "20: -3" }, banco.QueryScalars<string>( "SELECT IdProduto || ': ' || CAST(Quantidade AS INTEGER) FROM atividade_lancamento_produtos" ) );
                    Assert.Equal( 1, banco.ExecuteScalar<int>( "SELECT COUNT(*) FROM atividade_lancamento_localizacoes" ) );
                }
                // After the save, nothing is left marked as the entry in progress.
                Assert.Null( Configuracao( "LancamentoAtividadeCurrent" ) );
            }
        }

        /// <summary>
        /// Expects nothing to be stored when the lot is missing or a save rule refuses the entry.
        /// The form must stay open so the entry can be corrected.
        /// </summary>
        [Fact]
        public async Task SemLoteOuComUmaRegraQueFalhaNaoGravaNada()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();
                await AbrirFormulario( AppResources.MenuLancamentoAtividade );
                await EscolherAtividade( "Inspeção de pragas" );

                // Saving with no lot chosen only raises a toast asking for a lot.
                Ui.Tocar( FontAwesome.Check );
                await app.EsperarToast( AppResources.MensagemSelecioneLote );

                // The activity has no default worker and none was chosen.
                await EscolherLotes( "100" );
                Ui.Tocar( FontAwesome.Check );
                await app.EsperarAlerta( "Necessário informar funcionários para o lançamento da atividade" );

                // Alerts are recorded as "title: message", so the full string is built from the
                // failure title and the rule's text.
                Assert.Contains( AppResources.FailedSaveLancamentoAtividade + ": Necessário informar funcionários para o lançamento da atividade", FormsPlatform.Alerts );
                Assert.IsType<LancamentoAtividadePage>( Ui.Visivel );
                Assert.False( app.Toast( AppResources.SavedLancamentoAtividade ) );
                // The refused save leaves the entries table with no rows.
                using( var banco = Banco( app ) )
                    Assert.Equal( 0, banco.ExecuteScalar<int>( "SELECT COUNT(*) FROM atividade_lancamentos" ) );

                // The refused entry can be corrected: its lists still offer every worker and machine.
                await EscolherNaLista( AppResources.TitleFuncionario, "Ana Souza" );
                await EscolherNaLista( AppResources.TitleMef, "Trator 01" );
            }
        }

        /// <summary>
        /// Expects the planning tile to open the same form under its own title, with neither
        /// gallery nor camera. The entry must be stored flagged as planned, with both lots.
        /// </summary>
        [Fact]
        public async Task LancaPlanejamentoComoLancamentoDePlanejamento()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();

                var formulario = await AbrirFormulario( AppResources.MenuLancamentoPlanejamento );
                Assert.Equal( AppResources.TitleLancamentoPlanejamento, formulario.Title );
                // The gallery item belongs to the carousel that hosts the form, not to the form,
                // so it is looked for on Carrossel().
                Assert.DoesNotContain( Carrossel().ToolbarItems, t => t.Text == AppResources.Galeria );
                Assert.False( Ui.Mostra( FontAwesome.Camera ) );
                await EscolherAtividade( "Adubação" );
                await EscolherLotes( "101" );
                // With a lot chosen, the picker still offers the other lots.
                TocarSecao( AppResources.TitleLote );
                await Ui.Esperar( () => Ui.Visivel is MultipleSelectableListLotePage );
                Ui.Tocar( "100" );
                Ui.Tocar( FontAwesome.Check );
                // With two lots chosen, the test expects the display text to equal the generic
                // resource text instead of a single lot's "Id: " text. That change is the signal
                // that both lots were taken.
                await Ui.Esperar( () => Ui.Visivel == formulario && formulario.AtividadeLancamento.DisplayTextLote == AppResources.DisplayTextAtividadeLancamentoLote );
                Ui.Tocar( FontAwesome.Check );

                await app.EsperarToast( AppResources.SavedLancamentoPlanejamento );
                await Ui.Esperar( () => Ui.Visivel is HomePage );
                using( var banco = Banco( app ) )
                {
                    // The planned flag is stored as LancamentoPlanejamento = 1 on the entry row.
                    Assert.Equal( 1, banco.ExecuteScalar<int>( "SELECT COUNT(*) FROM atividade_lancamentos WHERE IdAtividade = 1 AND LancamentoPlanejamento = 1" ) );
                    Assert.Equal( new[] { 100, 101 }, banco.QueryScalars<int>( "SELECT IdLote FROM atividade_lancamento_lotes ORDER BY IdLote" ) );
                }
            }
        }

        /// <summary>
        /// Expects an entry left with the back button to be kept as the entry in progress, to come
        /// back from the menu with its activity, lot and default worker, and to be deleted entirely
        /// once cancelled.
        /// </summary>
        [Fact]
        public async Task LancamentoEmAndamentoVoltaPeloMenuECanceladoSeApaga()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();
                var formulario = await AbrirFormulario( AppResources.MenuLancamentoAtividade );
                await EscolherAtividade( "Adubação" );
                var id = formulario.AtividadeLancamento.Id;
                await EscolherLotes( "100" );

                // Sends the back button to the main page. Leaving this way keeps the entry, and
                // its id is expected under LancamentoAtividadeCurrent.
                App.Current.MainPage.SendBackButtonPressed();
                await Ui.Esperar( () => Ui.Visivel is HomePage );
                Assert.Equal( id, Configuracao( "LancamentoAtividadeCurrent" ) );

                await Ui.Menu( AppResources.LancamentoAndamento );
                // Formulario waits for a BindingContext, so the reopened entry is read only after
                // it has been loaded again.
                var retomado = await Formulario();
                Assert.Equal( id, retomado.AtividadeLancamento.Id );
                Assert.Equal( "Adubação", retomado.AtividadeLancamento.Atividade.Descricao );
                Assert.Equal( new[] { 100 }, retomado.AtividadeLancamento.AtividadeLancamentoLotes.Where( l => l.IsSelected ).Select( l => l.IdLote ) );
                Assert.True( Ui.Mostra( "Bruno Lima" ) );

                // The queued true answers the cancel confirmation that the next tap raises.
                FormsPlatform.AlertAnswers.Enqueue( true );
                Ui.Tocar( AppResources.CancelarLancamentoAtividade, Carrossel() );
                await app.EsperarToast( AppResources.MensagemAtividadeCancelada );
                await Ui.Esperar( () => Ui.Visivel is HomePage );

                Assert.Contains( AppResources.Atencao + ": " + AppResources.MensagemDesejaCancelarAtividade, FormsPlatform.Alerts );
                Assert.Null( Configuracao( "LancamentoAtividadeCurrent" ) );
                // Cancelling must also remove the in-progress item from the side menu, not only
                // clear the setting.
                Assert.False( Ui.Mostra( AppResources.LancamentoAndamento, App.MenuPage ) );
                using( var banco = Banco( app ) )
                    Assert.Equal( 0, banco.ExecuteScalar<int>( "SELECT COUNT(*) FROM atividade_lancamentos" ) );
            }
        }

        /// <summary>
        /// Expects labels read by the scanner on the form to fill the activity, lot, worker,
        /// machine and destination sections, while bad or unknown codes only raise alerts.
        /// </summary>
        [Fact]
        public async Task EtiquetasLidasNoFormularioPreenchemSuasSecoes()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();
                var formulario = await AbrirFormulario( AppResources.MenuLancamentoAtividade );

                // Labels have the form "#KIND#id". Reading the activity also brings its default
                // worker, and the test waits for both before it reads the lot.
                await LerNoFormulario( "#ATV#1" );
                await Ui.Esperar( () => Ui.Mostra( "Adubação" ) && Ui.Mostra( "Bruno Lima" ) );
                await LerNoFormulario( "#LOTE#100" );
                await LerNoFormulario( "#FUNC#1" );
                await LerNoFormulario( "#MEF#2" );
                // With a second worker and a second machine added, the sections show the resource
                // texts instead of one name; the rows saved below hold two of each.
                Assert.True( Ui.Mostra( AppResources.DisplayTextAtividadeLancamentoFuncionario ) );
                Assert.True( Ui.Mostra( AppResources.DisplayTextAtividadeLancamentoMef ) );

                // A location read while lots are chosen becomes the destination when the user says so.
                FormsPlatform.AlertAnswers.Enqueue( true );
                await LerNoFormulario( "#LOC#EB" );
                Assert.Contains( AppResources.Atencao + ": " + AppResources.MensagemAtividadeLeituraQRCodeLocalizacaoDestino, FormsPlatform.Alerts );
                Assert.True( Ui.Mostra( "Estufa B" ) );
                // No unexpected-failure toast may come out of reading the location.
                Assert.False( app.Toast( AppResources.MensagemFalhaInesperada ) );

                // Text that is not in label form gives the "not recognized" alert. A well-formed
                // code for lot 999 gives "record not found" instead.
                await LerNoFormulario( "texto qualquer" );
                await app.EsperarAlerta( AppResources.QRCodeNaoReconhecido );
                await LerNoFormulario( "#LOTE#999" );
                await app.EsperarAlerta( AppResources.MensagemQRCodeRegistroNaoEncontrado );

                Ui.Tocar( FontAwesome.Check );
                await app.EsperarToast( AppResources.SavedLancamentoAtividade );
                using( var banco = Banco( app ) )
                {
                    Assert.Equal( new[] { 1, 2 }, banco.QueryScalars<int>( "SELECT IdFuncionario FROM atividade_lancamento_funcionarios ORDER BY IdFuncionario" ) );
                    Assert.Equal( new[] { 1, 2 }, banco.QueryScalars<int>( "SELECT IdMef FROM atividade_lancamento_mefs ORDER BY IdMef" ) );
                    Assert.Equal( new[] { 100 }, banco.QueryScalars<int>( "SELECT IdLote FROM atividade_lancamento_lotes" ) );
                    // Location rows are filtered by this entry's id, so only the destination set
                    // by the read label is compared.
                    Assert.Equal( new[] { "EB" }, banco.QueryScalars<string>( "SELECT IdLocalizacao FROM atividade_lancamento_localizacoes WHERE IdAtividadeLancamento = ?", formulario.AtividadeLancamento.Id ) );
                }
            }
        }

        /// <summary>
        /// Runs once with a stage after the lot's current one and once without, to check which
        /// stage the form suggests for the stage-change activity 6.
        /// </summary>
        [Theory]
        [InlineData( "Expedição" )]
        [InlineData( null )]
        public async Task MudancaDeEstagioSugereOEstagioQueSegueOAtualDoLote( string estagioSeguinte )
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                // Activity 6 is appended to the server's activities before the sync, with
                // InformarLotes set so that a lot can be read for it.
                var atividades = app.DoServidor( "atividades" );
                atividades.Add( Newtonsoft.Json.Linq.JObject.FromObject( new { Id = 6, Descricao = "Mudança de estágio", AtividadePadrao = 5, Tipo = 1, Padrao = "Produção", InformarLotes = true } ) );
                app.NoServidor( "atividades", atividades );
                var estagios = app.DoServidor( "ciclosprodutivos/estagios" );
                // With null no third stage is added, so the lot's current stage 2 has no stage
                // after it.
                if( estagioSeguinte != null )
                    estagios.Add( Newtonsoft.Json.Linq.JObject.FromObject( new { Id = 3, IdCicloProdutivo = 1, Descricao = estagioSeguinte, Ordem = 3 } ) );
                app.NoServidor( "ciclosprodutivos/estagios", estagios );
                // Lot 100 went from Germinação to Rustificação.
                var localizacoes = app.DoServidor( "lotes/localizacoes" );
                // This location row puts lot 100 at stage 2, and the form takes it as the lot's
                // current stage.
                localizacoes.Add( Newtonsoft.Json.Linq.JObject.FromObject( new { Id = 4, IdLote = 100, IdLocalizacao = "EA", IdSubLocalizacao = 1, IdLocalizacaoEspecifica = 1, IdEstagio = 2, DataInicial = "2026-11-25T00:00:00", IdAtividadeLancamento = 0 } ) );
                app.NoServidor( "lotes/localizacoes", localizacoes );
                await app.IniciarSincronizadoELogado();

                var formulario = await AbrirFormulario( AppResources.MenuLancamentoAtividade );
                await LerNoFormulario( "#ATV#6" );
                // The output count is marked before the lot is read, so the assertion below checks
                // only the toasts raised by that read.
                var inicio = app.Saida.Count;
                await LerNoFormulario( "#LOTE#100" );
                // At the cycle's last stage none follows: the stage's section asks for one.
                await Ui.Esperar( () => Secoes().Any( s => s.Title == AppResources.TitleEstagio ) );
                // The expected stage text is the added stage when there is one, and otherwise the
                // "select stage" resource text.
                Assert.Equal( estagioSeguinte ?? AppResources.SelecioneEstagio, formulario.AtividadeLancamento.AtividadeLancamentoLocalizacao.Estagio );
                Assert.DoesNotContain( app.Saida.Skip( inicio ), l => l.StartsWith( "toast:" ) );
            }
        }

        /// <summary>
        /// Expects a lot label read through the home screen's QR tile to open the form with that
        /// lot already selected, and choosing an activity afterwards to show the lot's text.
        /// </summary>
        [Fact]
        public async Task EtiquetaLidaNaTelaInicialAbreOFormularioPreenchido()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();

                Ui.Tocar( "QRCode" );
                await Ui.Esperar( () => Ui.Visivel is ScanPage );
                await Scanner.Ler( "#LOTE#100" );
                var formulario = await Formulario();

                Assert.Equal( new[] { 100 }, formulario.AtividadeLancamento.AtividadeLancamentoLotes.Where( l => l.IsSelected ).Select( l => l.IdLote ) );
                Assert.False( app.Toast( AppResources.MensagemFalhaInesperada ) );

                await EscolherAtividade( "Adubação" );
                Assert.True( Ui.Mostra( formulario.AtividadeLancamento.DisplayTextLote ) );
                Assert.StartsWith( "Id: 100 ", formulario.AtividadeLancamento.DisplayTextLote );
            }
        }

        /// <summary>
        /// Expects the camera to ask for a save while the entry has no activity yet. A photo taken
        /// afterwards must be stored under the entry's id and be listed in the gallery.
        /// </summary>
        [Fact]
        public async Task FotoDoLancamentoVaiParaAsImagensEApareceNaGaleria()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();
                var formulario = await AbrirFormulario( AppResources.MenuLancamentoAtividade );
                Ui.Tocar( FontAwesome.Camera );
                await app.EsperarAlerta( AppResources.MensagemSaveAntes );

                await EscolherAtividade( "Adubação" );
                var id = formulario.AtividadeLancamento.Id;

                Ui.Tocar( FontAwesome.Camera );
                string caminho = null;
                // The image row is written asynchronously, so the wait polls the images table and
                // keeps the first path found for this entry.
                await Ui.Esperar( () => ( caminho = Caminhos( app, id ).FirstOrDefault() ) != null );
                Assert.True( File.Exists( caminho ) );

                Ui.Tocar( AppResources.Galeria, Carrossel() );
                await Ui.Esperar( () => Ui.Visivel is ImagesPage );
                var galeria = (ImagesPage)Ui.Visivel;
                Assert.Equal( new[] { caminho }, galeria.Items.Select( i => i.Path ) );
            }
        }

        /// <summary>
        /// Taps a home tile by its text and returns the form once its entry is bound.
        /// </summary>
        private static async Task<LancamentoAtividadePage> AbrirFormulario( string tile )
        {
            Ui.Tocar( tile );
            return await Formulario();
        }

        /// <summary>The entry form, once it has loaded its entry.</summary>
        private static async Task<LancamentoAtividadePage> Formulario()
        {
            // The page can be visible before its entry is bound, so the BindingContext check keeps
            // callers from reading an empty form.
            await Ui.Esperar( () => Ui.Visivel is LancamentoAtividadePage f && f.BindingContext != null );
            return (LancamentoAtividadePage)Ui.Visivel;
        }

        /// <summary>
        /// The form is a child page of a carousel, and the toolbar items (gallery, cancel, QR) are
        /// on that parent.
        /// </summary>
        private static LancamentoAtividadeCarouselPage Carrossel() => (LancamentoAtividadeCarouselPage)Ui.Visivel.Parent;

        /// <summary>The sections of the visible form.</summary>
        private static TableRoot Secoes() => Ui.Elementos( Ui.Visivel ).OfType<TableView>().Single().Root;

        /// <summary>Taps the cell of the form's section with this title.</summary>
        private static void TocarSecao( string titulo ) => Ui.Tocar( Secoes().First( s => s.Title == titulo ).First() );

        /// <summary>
        /// Opens the activity list from its section, taps the description and waits for three
        /// things: the same form back, titled with that description, and with its Observação
        /// section built. Together they show that the activity finished loading.
        /// </summary>
        private static async Task EscolherAtividade( string descricao )
        {
            var formulario = (LancamentoAtividadePage)Ui.Visivel;
            TocarSecao( AppResources.TableTitleAtividade );
            await Ui.Esperar( () => Ui.Visivel.Title == AppResources.TitleListaAtividade );
            Ui.Tocar( descricao );
            await Ui.Esperar( () => Ui.Visivel == formulario && formulario.Title == descricao && Secoes().Any( t => t.Title == AppResources.TitleObservacao ) );
        }

        /// <summary>Opens the list of a section, turns on the row with this text and confirms.</summary>
        private static async Task EscolherNaLista( string secao, string linha )
        {
            var formulario = (LancamentoAtividadePage)Ui.Visivel;
            TocarSecao( secao );
            await Ui.Esperar( () => Ui.Visivel != formulario );
            Ui.Tocar( linha );
            Ui.Tocar( FontAwesome.Check );
            await Ui.Esperar( () => Ui.Visivel == formulario );
        }

        /// <summary>
        /// Taps each id as row text in the lot list and confirms. It then waits until the lot text
        /// contains "Id: &lt;id&gt; " for every id, which means all of them were applied to the
        /// form.
        /// </summary>
        private static async Task EscolherLotes( params string[] ids )
        {
            var formulario = (LancamentoAtividadePage)Ui.Visivel;
            TocarSecao( AppResources.TitleLote );
            await Ui.Esperar( () => Ui.Visivel is MultipleSelectableListLotePage );
            foreach( var id in ids )
                Ui.Tocar( id );
            Ui.Tocar( FontAwesome.Check );
            await Ui.Esperar( () => Ui.Visivel == formulario && ids.All( id => formulario.AtividadeLancamento.DisplayTextLote?.Contains( "Id: " + id + " " ) == true ) );
        }

        /// <summary>Reads a label through the carousel's QR item and the scanner.</summary>
        private static async Task LerNoFormulario( string codigo )
        {
            var formulario = (LancamentoAtividadePage)Ui.Visivel;
            // The QR item is told apart from the other toolbar items only by its icon file name.
            var qr = Carrossel().ToolbarItems.Single( t => t.IconImageSource is FileImageSource f && f.File == "ic_qrcode_white_36dp.png" );
            ( (IMenuItemController)qr ).Activate();
            await Ui.Esperar( () => Ui.Visivel is ScanPage );
            await Scanner.Ler( codigo );
            // Waits for ReadingQrCode to drop as well as for the form to return, so that a
            // following read does not start while this one is still filling the form.
            await Ui.Esperar( () => Ui.Visivel == formulario && !formulario.ReadingQrCode );
        }

        /// <summary>
        /// Reads a setting through the app's resolver. The null default makes an absent key come
        /// back as null.
        /// </summary>
        private static string Configuracao( string chave ) => Resolver.Resolve<ISettings>().GetValueOrDefault( chave, (string)null );

        /// <summary>
        /// Each call opens a new connection on the database file in the app's folder, and callers
        /// dispose it with using.
        /// </summary>
        private static SQLiteConnection Banco( Aplicativo app ) => new SQLiteConnection( Path.Combine( app.Pasta, "fenlevia.db3" ) );

        /// <summary>
        /// Returns the paths of the stored images whose IdVinculo is the given entry or note id.
        /// </summary>
        private static string[] Caminhos( Aplicativo app, string idVinculo )
        {
            using( var banco = Banco( app ) )
                return banco.QueryScalars<string>( "SELECT Path FROM images WHERE IdVinculo = ?", idVinculo ).ToArray();
        }
    }
}
