/*
 * Checks the app's lists: entries made, planned entries made, plans, lots and a lot's notes,
 * together with their search, the permission gates and the refusal to open a second entry while
 * one is in progress. Each test seeds plans, lots or permissions on the fake server before
 * IniciarSincronizadoELogado and creates local entries through Listas.Lancar. It then taps rows by
 * their text and checks the form that opens, the settings or the SQLite rows. FormularioCarregado
 * and Formulario work as a pair: the first waits for the form to bind its entry, and the second
 * then reads that entry from the visible page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Plugins;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Tests.Apoio;
using FENLEVIA.App.Views;
using FENLEVIA.App.Views.List;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using Xamarin.Forms;
using Xunit;

namespace FENLEVIA.App.Tests
{
    public class ListasTests
    {
        /// <summary>
        /// Waits until the visible page is the form and its entry is bound. Reading Formulario
        /// before this could find an unbound or different page.
        /// </summary>
        private static Task FormularioCarregado() =>
            Ui.Esperar( () => Ui.Visivel is LancamentoAtividadePage formulario && formulario.BindingContext != null );

        /// <summary>
        /// Casts the visible page, so it is only valid right after FormularioCarregado.
        /// </summary>
        private static LancamentoAtividadePage Formulario => (LancamentoAtividadePage)Ui.Visivel;

        /// <summary>
        /// Expects the entries list to show two of the three entries, leaving out the planned one.
        /// A tapped row must reopen that entry in the form, and saving must update it rather than
        /// add a new row.
        /// </summary>
        [Fact]
        public async Task LancamentosRealizadosListaOsComunsEOTocadoSeEditaNoFormularioESalvaNoMesmoLancamento()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();
                // The first entry's returned id is kept so it can be matched against the reopened
                // form and the saved row.
                var adubacao = await Listas.Lancar( 1, 100, "adubação da estufa A" );
                await Listas.Lancar( 5, 101, "inspeção" );
                // This planned entry is left out of the list below, so only two rows are expected.
                await Listas.Lancar( 1, 101, "planejado", lancamentoPlanejamento: true );

                Ui.Tocar( AppResources.MenuListaLancamentos );
                await Ui.Esperar( () => Ui.Visivel is SingleSelectableLancamentoListPage );
                Assert.Equal( AppResources.LancamentosRealizados, Ui.Visivel.Title );
                var linhas = Listas.Linhas();
                Assert.Equal( 2, linhas.Count );
                Assert.Contains( linhas, l => l.Contains( "Adubação" ) );
                Assert.Contains( linhas, l => l.Contains( "Inspeção de pragas" ) );

                Listas.TocarLinha( "Adubação" );
                await FormularioCarregado();
                Assert.Equal( adubacao, Formulario.AtividadeLancamento.Id );
                Assert.Equal( new[] { 100 }, Formulario.AtividadeLancamento.AtividadeLancamentoLotes.Select( l => l.IdLote ) );
                // Assert.Single shows there is only one EntryCell on the form; setting its Text
                // changes the observation that is checked after the save.
                Ui.Elementos( Formulario ).OfType<EntryCell>().Single().Text = "adubação refeita";
                Ui.Tocar( FontAwesome.Check );

                await app.EsperarToast( AppResources.SavedLancamentoAtividade );
                var lancamentos = Listas.Lancamentos( app );
                // There are still three rows: the tapped entry was updated in place. Its lot rows
                // were not duplicated either, since one row for it remains.
                Assert.Equal( 3, lancamentos.Count );
                var salvo = lancamentos.Single( l => l.Id == adubacao );
                Assert.Equal( "adubação refeita", salvo.Observacao );
                Assert.False( salvo.EmAndamento );
                Assert.Equal( 1, Listas.Contar( app, "atividade_lancamento_lotes WHERE IdAtividadeLancamento = ?", adubacao ) );
                // Once the entry is saved, the in-progress setting is null or empty.
                Assert.True( string.IsNullOrEmpty( CrossSettings.Current.GetValueOrDefault( "LancamentoAtividadeCurrent", (string)null ) ) );
            }
        }

        /// <summary>
        /// Expects the planned-entries menu to list only the planned entry and to save it still
        /// flagged as planned, without adding a row.
        /// </summary>
        [Fact]
        public async Task LancamentosDePlanejamentosRealizadosPeloMenuListaSoOsDePlanejamentoESalvaComoPlanejamento()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();
                var planejado = await Listas.Lancar( 1, 100, "planejado", lancamentoPlanejamento: true );
                await Listas.Lancar( 1, 101, "comum" );

                await Ui.Menu( AppResources.LancamentosPlanejamentosRealizados );
                await Ui.Esperar( () => Ui.Visivel is SingleSelectableLancamentoListPage );
                Assert.Equal( AppResources.LancamentosPlanejamentosRealizados, Ui.Visivel.Title );
                Assert.Single( Listas.Linhas() );

                Listas.TocarLinha( "Adubação" );
                await FormularioCarregado();
                Assert.Equal( planejado, Formulario.AtividadeLancamento.Id );
                Assert.True( Formulario.AtividadeLancamento.LancamentoPlanejamento );
                Ui.Tocar( FontAwesome.Check );

                await app.EsperarToast( AppResources.SavedLancamentoPlanejamento );
                var salvo = Listas.Lancamentos( app ).Single( l => l.Id == planejado );
                Assert.True( salvo.LancamentoPlanejamento );
                Assert.False( salvo.EmAndamento );
                Assert.Equal( 2, Listas.Lancamentos( app ).Count );
            }
        }

        /// <summary>
        /// Expects two plans confirmed together to fill one form with the union of their workers,
        /// machines and lots and with the input quantity summed. For example, 5 + 3 = 8 of product
        /// 20. The saved entry must carry both plan ids.
        /// </summary>
        [Fact]
        public async Task PlanejamentosConfirmadosJuntosAbremOFormularioComOsDetalhesSomadosEOLancamentoLevaSeusIds()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                var hoje = DateTime.Today;
                // All three plans are served before login so that the sync stores them, but only
                // plans 11 and 12 are selected below.
                app.NoServidor( "planejamento", new[]
                {
                    Listas.Plano( 11, hoje.AddDays( 1 ), 1, 100, funcionarios: new[] { 1 }, mefs: new[] { 1 }, quantidadeInsumo: 5m ),
                    Listas.Plano( 12, hoje.AddDays( 2 ), 1, 101, funcionarios: new[] { 1, 2 }, mefs: new[] { 2 }, quantidadeInsumo: 3m, observacao: "duas estufas" ),
                    Listas.Plano( 13, hoje.AddDays( 3 ), 2, 101 ),
                } );
                await app.IniciarSincronizadoELogado();

                Ui.Tocar( AppResources.MenuListaPlanejamentos );
                await Ui.Esperar( () => Ui.Visivel is MultipleSelectableListPage<PlanejamentoDTO> );
                Assert.Equal( 3, Listas.Linhas().Count );
                Listas.TocarLinha( "Código: 11" );
                Listas.TocarLinha( "Código: 12" );
                Ui.Tocar( FontAwesome.Check );

                await FormularioCarregado();
                var lancamento = Formulario.AtividadeLancamento;
                Assert.Equal( 1, lancamento.IdAtividade );
                Assert.Equal( new[] { 1, 2 }, lancamento.AtividadeLancamentoFuncionarios.Select( f => f.IdFuncionario ).OrderBy( i => i ) );
                Assert.Equal( new[] { 1, 2 }, lancamento.AtividadeLancamentoMefs.Select( m => m.IdMef ).OrderBy( i => i ) );
                Assert.Equal( new[] { 100, 101 }, lancamento.AtividadeLancamentoLotes.Select( l => l.IdLote ).OrderBy( i => i ) );
                // The quantity 8 is the sum: plan 11 brings 5 and plan 12 brings 3 of product 20.
                Assert.Equal( 8m, lancamento.AtividadeLancamentoProdutos.Single( p => p.IdProduto == 20 ).Quantidade );
                Ui.Tocar( FontAwesome.Check );

                await app.EsperarToast( AppResources.SavedLancamentoAtividade );
                var salvo = Listas.Lancamentos( app ).Single();
                // Both plan ids are kept on the entry. The only observation set, on plan 12,
                // becomes the entry's observation.
                Assert.Equal( new[] { 11, 12 }, salvo.IdPlanejamentos );
                Assert.Equal( "duas estufas", salvo.Observacao );
                Assert.Equal( 2, Listas.Contar( app, "atividade_lancamento_lotes" ) );
                // Adubação takes no movement input: each lot moves its whole quantity.
                Assert.Equal( 2, Listas.Contar( app, "atividade_lancamento_lotes WHERE IdLote = 100 AND QuantidadeMovimento = 500 OR IdLote = 101 AND QuantidadeMovimento = 300" ) );
                Assert.Equal( 2, Listas.Contar( app, "atividade_lancamento_funcionarios" ) );
            }
        }

        /// <summary>
        /// Expects a late plan and a plan for today to appear under their own home blocks, with
        /// each list holding only its plan. Opening today's plan must give a form dated today for
        /// its lot.
        /// </summary>
        [Fact]
        public async Task PlanejamentosAtrasadosEDeHojeTemSeusBlocosVermelhosESuasListas()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                var hoje = DateTime.Today;
                app.NoServidor( "planejamento", new[]
                {
                    Listas.Plano( 11, hoje.AddDays( -3 ), 1, 100, funcionarios: new[] { 1 }, quantidadeInsumo: 5m ),
                    Listas.Plano( 12, hoje, 1, 101 ),
                    Listas.Plano( 13, hoje.AddDays( 1 ), 1, 102 ),
                } );
                await app.IniciarSincronizadoELogado();
                // The home blocks appear only after the sync, so the test waits for the today
                // block before tapping the late one.
                await Ui.Esperar( () => Ui.Mostra( AppResources.AccordionPlanejamentosToday ) );

                Ui.Tocar( AppResources.AccordionPlanejamentosBeforeToday );
                await Ui.Esperar( () => Ui.Visivel is MultipleSelectableListPage<PlanejamentoDTO> );
                Assert.Contains( "Código: 11", Assert.Single( Listas.Linhas() ) );
                // Pops the plan list to get back home before the other block is opened.
                await App.NavigationPopAsync();

                Ui.Tocar( AppResources.AccordionPlanejamentosToday );
                await Ui.Esperar( () => Ui.Visivel is MultipleSelectableListPage<PlanejamentoDTO> );
                Assert.Contains( "Código: 12", Assert.Single( Listas.Linhas() ) );
                Listas.TocarLinha( "Código: 12" );
                Ui.Tocar( FontAwesome.Check );

                await FormularioCarregado();
                Assert.Equal( new[] { 101 }, Formulario.AtividadeLancamento.AtividadeLancamentoLotes.Select( l => l.IdLote ) );
                // The form's start date is expected to equal today, the date of the chosen plan.
                Assert.Equal( hoje, Formulario.AtividadeLancamento.DataInicial );
            }
        }

        /// <summary>
        /// Expects a user who may only view plans to see no plan blocks and no planned-entry tiles
        /// or menus. The plan list must still open, with its confirm button hidden.
        /// </summary>
        [Fact]
        public async Task SemAsPermissoesDePlanejamentoNaoHaBlocosNemMenuEListarNaoDeixaExecutar()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                // Bruno may only see the plans.
                var funcionarios = app.DoServidor( "funcionarios" );
                // Replaces worker 2's permissions with a single one, so the account logged in
                // below may list plans and nothing more about them.
                funcionarios.Single( f => (int)f[ "Id" ] == 2 )[ "Permissoes" ] = JArray.FromObject( new[] { new { Id = "9", IdFuncionario = 2, Referencia = "mnuPlantiPlanejamento", Valor = true } } );
                app.NoServidor( "funcionarios", funcionarios );
                app.NoServidor( "planejamento", new[] { Listas.Plano( 11, DateTime.Today.AddDays( -1 ), 1, 100 ), Listas.Plano( 12, DateTime.Today, 1, 101 ) } );
                await app.IniciarSincronizadoELogado( "bruno@viveiro.test" );
                await Ui.Esperar( () => Ui.Mostra( AppResources.MenuListaPlanejamentos ) );

                Assert.False( Ui.Mostra( AppResources.AccordionPlanejamentosBeforeToday ) );
                Assert.False( Ui.Mostra( AppResources.AccordionPlanejamentosToday ) );
                Assert.False( Ui.Mostra( AppResources.MenuLancamentoPlanejamento ) );
                Assert.False( Ui.Mostra( AppResources.MenuListaLancamentosPlanejamentosRealiados ) );
                // The second argument limits the search to the side menu page instead of the
                // visible page.
                Assert.False( Ui.Mostra( AppResources.LancamentosPlanejamentosRealizados, App.MenuPage ) );
                Assert.True( Ui.Mostra( AppResources.MenuListaLancamentos, App.MenuPage ) );

                Ui.Tocar( AppResources.MenuListaPlanejamentos );
                await Ui.Esperar( () => Ui.Visivel is MultipleSelectableListPage<PlanejamentoDTO> );
                Assert.Equal( 2, Listas.Linhas().Count );
                // The check button is still present but hidden, so the plans can be listed but not
                // executed.
                Assert.False( Ui.ComTexto( FontAwesome.Check ).OfType<Button>().Single().IsVisible );
            }
        }

        /// <summary>
        /// Expects every list to refuse opening another entry while one is in progress, and counts
        /// the warning toast for each refusal. The held entry must later reopen unchanged and save
        /// in place.
        /// </summary>
        [Fact]
        public async Task ComUmLancamentoEmAndamentoAsListasAvisamENaoAbremOutro()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                app.NoServidor( "planejamento", new[] { Listas.Plano( 11, DateTime.Today.AddDays( 1 ), 1, 100, funcionarios: new[] { 1 } ) } );
                await app.IniciarSincronizadoELogado();
                var emEdicao = await Listas.Lancar( 1, 100, "em edição" );
                await Listas.Lancar( 5, 101, "outro" );
                await Listas.Lancar( 1, 101, "planejado", lancamentoPlanejamento: true );
                var aviso = "toast: " + AppResources.MensagemAtividadeEmAndamento;

                Ui.Tocar( AppResources.MenuListaLancamentos );
                await Ui.Esperar( () => Ui.Visivel is SingleSelectableLancamentoListPage );
                Listas.TocarLinha( "Adubação" );
                // Opening this row makes it the entry in progress for the rest of the test.
                await FormularioCarregado();

                await Ui.Menu( AppResources.MenuListaLancamentos );
                await Ui.Esperar( () => Ui.Visivel is SingleSelectableLancamentoListPage );
                Listas.TocarLinha( "Inspeção de pragas" );
                // The number of warning lines in the output tells the refusals apart: one after
                // the entries list, two after the planned-entries list and three after the plans
                // list.
                await Ui.Esperar( () => app.Saida.Count( l => l == aviso ) == 1 );
                Assert.IsType<SingleSelectableLancamentoListPage>( Ui.Visivel );

                await Ui.Menu( AppResources.LancamentosPlanejamentosRealizados );
                await Ui.Esperar( () => Ui.Visivel is SingleSelectableLancamentoListPage lista && lista.Title == AppResources.LancamentosPlanejamentosRealizados );
                Listas.TocarLinha( "Adubação" );
                await Ui.Esperar( () => app.Saida.Count( l => l == aviso ) == 2 );
                Assert.IsType<SingleSelectableLancamentoListPage>( Ui.Visivel );

                await Ui.Menu( AppResources.MenuHome );
                await Ui.Esperar( () => Ui.Visivel is HomePage && Ui.Mostra( AppResources.MenuListaPlanejamentos ) );
                Ui.Tocar( AppResources.MenuListaPlanejamentos );
                await Ui.Esperar( () => Ui.Visivel is MultipleSelectableListPage<PlanejamentoDTO> );
                Listas.TocarLinha( "Código: 11" );
                Ui.Tocar( FontAwesome.Check );
                await Ui.Esperar( () => app.Saida.Count( l => l == aviso ) == 3 );
                // Confirming a plan raises the warning instead of opening the form.
                Assert.False( Ui.Visivel is LancamentoAtividadePage );

                // The entry left while in edition comes back whole.
                await Ui.Menu( AppResources.LancamentoAndamento );
                await FormularioCarregado();
                Assert.Equal( emEdicao, Formulario.AtividadeLancamento.Id );
                Assert.Equal( "em edição", Formulario.AtividadeLancamento.Observacao );
                Assert.Equal( new[] { 100 }, Formulario.AtividadeLancamento.AtividadeLancamentoLotes.Select( l => l.IdLote ) );
                Ui.Tocar( FontAwesome.Check );
                await app.EsperarToast( AppResources.SavedLancamentoAtividade );
                // Saving the held entry updates it, so the number of entries stays at three.
                Assert.Equal( 3, Listas.Lancamentos( app ).Count );
            }
        }

        /// <summary>
        /// Expects lot rows to be built from the synced display configuration, each property
        /// written with its prefix and suffix. Only the lots of the user's company may be listed,
        /// and each row's background color must follow its situation.
        /// </summary>
        [Fact]
        public async Task LotesMostramOTextoDaConfiguracaoSincronizadaComACorDaSituacaoSoDaEmpresa()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                // Each item names a lot property to show between a prefix and a suffix. The joined
                // result is the row texts expected below, such as "Lote L-100, na Estufa A,
                // situação Em produção".
                app.NoServidor( "config/listalotedescricaoexibicao", Newtonsoft.Json.JsonConvert.SerializeObject( new[]
                {
                    new { Propriedade = "NrLote", PropriedadePrefix = "Lote", PropriedadeSufix = ", " },
                    new { Propriedade = "Localizacao", PropriedadePrefix = "na", PropriedadeSufix = ", " },
                    new { Propriedade = "Situacao", PropriedadePrefix = "situação", PropriedadeSufix = "" },
                } ) );
                var lotes = app.DoServidor( "lotes" );
                // Lot 200 copies the first lot's data but belongs to company 2, so the list must
                // leave it out: three rows and no L-200.
                var outraEmpresa = (JObject)lotes[ 0 ].DeepClone();
                outraEmpresa[ "Id" ] = 200;
                outraEmpresa[ "Empresa" ] = 2;
                outraEmpresa[ "NrLote" ] = "L-200";
                lotes.Add( outraEmpresa );
                app.NoServidor( "lotes", lotes );
                app.NoServidor( "empresas", new[] { new { Id = 1, Codigo = 1, Nome = "Viveiro Boa Muda" }, new { Id = 2, Codigo = 2, Nome = "Outro viveiro" } } );
                await app.IniciarSincronizadoELogado();

                Ui.Tocar( AppResources.MenuListaLotes );
                await Ui.Esperar( () => Ui.Visivel is SingleSelectableLoteListPage );
                Assert.Equal( AppResources.TitleListaLotes, Ui.Visivel.Title );
                // The rows are sorted before the comparison because their order is not what this
                // test checks.
                Assert.Equal( new[] { "Lote L-100, na Estufa A, situação Em produção", "Lote L-101, na Estufa B, situação Em produção", "Lote L-102, na Estufa A, situação Bloqueado" }, Listas.Linhas().OrderBy( l => l ) );
                // Colors are keyed by lot id. Lots 100 and 102 have different situations, so they
                // are expected with different colors.
                var cores = Ui.Elementos( Ui.Visivel ).OfType<ExtendedViewCell>().ToDictionary( c => ( (LoteDTO)c.BindingContext ).Id, c => c.BackgroundColor );
                Assert.Equal( Color.FromHex( "#2E7D32" ), cores[ 100 ] );
                Assert.Equal( Color.FromHex( "#C62828" ), cores[ 102 ] );
            }
        }

        /// <summary>
        /// Expects a lot note to need a save before a photo and to leave an empty page for the next
        /// note. Its photo must show in the gallery, the note must be there again on reopening, and
        /// the sync must send the note with its image and then empty the local notes table.
        /// </summary>
        [Fact]
        public async Task NotaDoLoteSalvaComFotoApareceNaGaleriaEAoReabrirOLoteEVaiNaSincronizacao()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();
                Ui.Tocar( AppResources.MenuListaLotes );
                await Ui.Esperar( () => Ui.Visivel is SingleSelectableLoteListPage );
                Listas.TocarLinha( "L-100" );
                await Ui.Esperar( () => App.NavigationPage.CurrentPage is HistoricoPage );
                var historico = (HistoricoPage)App.NavigationPage.CurrentPage;
                Assert.Equal( $"{AppResources.TitleHistorico} {AppResources.Lote} 100", historico.Title );

                Ui.Escrever( null, "Folhas amareladas na bancada 1" );
                Ui.Tocar( FontAwesome.Camera );
                // Before the note is saved, the camera only raises the save-first alert and no
                // image row is written.
                await app.EsperarAlerta( AppResources.MensagemSaveAntes );
                Assert.Equal( 0, Listas.Contar( app, "images" ) );

                Ui.Tocar( FontAwesome.Check );
                await app.EsperarToast( AppResources.SavedRegistro );
                // An empty page of the lot follows for the next note.
                await Ui.Esperar( () => historico.Children.Count == 2 );
                Assert.Equal( 100, ( (LoteHistorico)historico.Children[ 1 ].BindingContext ).IdLote );
                Assert.True( string.IsNullOrEmpty( Ui.Elementos( historico.Children[ 1 ] ).OfType<Editor>().Single().Text ) );
                // The camera now acts on the selected, saved note. The wait polls until its image
                // row exists.
                Ui.Tocar( FontAwesome.Camera );
                await Ui.Esperar( () => Listas.Contar( app, "images" ) == 1 );

                // The selected item's id is what the gallery image must be linked to through
                // IdVinculo.
                var nota = ( (LoteHistorico)historico.SelectedItem ).Id;

                Ui.Tocar( AppResources.Galeria, historico );
                await Ui.Esperar( () => Ui.Visivel is ImagesPage );
                Assert.Equal( nota, Assert.IsType<MPImage>( Assert.Single( Ui.Elementos( Ui.Visivel ).OfType<ViewCell>() ).BindingContext ).IdVinculo );
                // Two pops leave the gallery and then the note page, which brings the lot list
                // back.
                await App.NavigationPopAsync();
                await App.NavigationPopAsync();

                Listas.TocarLinha( "L-100" );
                // Waits for a new HistoricoPage instance so that the earlier page is not taken by
                // mistake.
                await Ui.Esperar( () => App.NavigationPage.CurrentPage is HistoricoPage outro && outro != historico );
                historico = (HistoricoPage)App.NavigationPage.CurrentPage;
                Assert.Equal( 2, historico.Children.Count );
                Assert.Equal( "Folhas amareladas na bancada 1", Ui.Elementos( historico.Children[ 0 ] ).OfType<Editor>().Single().Text );
                await App.NavigationPopAsync();

                // The sync is expected to post the note and one image and then clear
                // historicos_lotes.
                await app.Sincronizar();
                var enviada = (JObject)Assert.Single( app.DoServidor( "historicos/post" ) );
                Assert.Equal( 100, (int)enviada[ "IdLote" ] );
                Assert.Equal( "Folhas amareladas na bancada 1", (string)enviada[ "Historico" ] );
                Assert.Single( app.DoServidor( "imagens/post" ) );
                Assert.Equal( 0, Listas.Contar( app, "historicos_lotes" ) );
            }
        }

        /// <summary>
        /// Expects a delete to ask first and remove the note only after a yes. The note's page must
        /// leave the carousel while the empty page stays, and the sync must have nothing left to
        /// send.
        /// </summary>
        [Fact]
        public async Task DeletarNotaDoLoteSoRemoveDepoisDaConfirmacao()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();
                Ui.Tocar( AppResources.MenuListaLotes );
                await Ui.Esperar( () => Ui.Visivel is SingleSelectableLoteListPage );
                Listas.TocarLinha( "L-101" );
                await Ui.Esperar( () => App.NavigationPage.CurrentPage is HistoricoPage );
                var historico = (HistoricoPage)App.NavigationPage.CurrentPage;
                Ui.Escrever( null, "Nota errada" );
                Ui.Tocar( FontAwesome.Check );
                await app.EsperarToast( AppResources.SavedRegistro );

                Ui.Tocar( AppResources.Deletar, historico );
                // No answer is queued for this first tap, and the test expects the row to remain.
                await app.EsperarAlerta( AppResources.MensagemDesejaDeletarHistorico );
                Assert.Equal( 1, Listas.Contar( app, "historicos_lotes" ) );

                FormsPlatform.AlertAnswers.Enqueue( true );
                Ui.Tocar( AppResources.Deletar, historico );
                await app.EsperarToast( AppResources.DeletedRegistro );
                Assert.Equal( 0, Listas.Contar( app, "historicos_lotes" ) );
                // The deleted note leaves the carousel; the empty page for a new note stays.
                var pagina = Assert.Single( historico.Children );
                // The page that remains is the blank one for a new note, whose Id is null or
                // empty.
                Assert.True( string.IsNullOrEmpty( ( (LoteHistorico)pagina.BindingContext ).Id ) );

                // The empty page has nothing stored to delete, and stays.
                FormsPlatform.AlertAnswers.Enqueue( true );
                Ui.Tocar( AppResources.Deletar, historico );
                // Deleting the blank page still shows the deleted toast, counted here as the
                // second one, but the same page stays in the carousel.
                await Ui.Esperar( () => app.Saida.Count( l => l == "toast: " + AppResources.DeletedRegistro ) == 2 );
                Assert.Same( pagina, Assert.Single( historico.Children ) );

                await app.Sincronizar();
                Assert.Empty( app.DoServidor( "historicos/post" ) );
            }
        }

        /// <summary>
        /// Expects searches in the lots, entries and plans lists to match the text each row shows,
        /// ignoring accents and case, and to require every typed word.
        /// </summary>
        [Fact]
        public async Task APesquisaDasListasFiltraPeloTextoMostradoSemAcentosNemMaiusculasEPorTodasAsPalavras()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                app.NoServidor( "planejamento", new[] { Listas.Plano( 11, DateTime.Today.AddDays( 1 ), 1, 100 ), Listas.Plano( 12, DateTime.Today.AddDays( 2 ), 2, 101 ) } );
                await app.IniciarSincronizadoELogado();
                await Listas.Lancar( 1, 100, "a" );
                await Listas.Lancar( 5, 101, "b" );

                Ui.Tocar( AppResources.MenuListaLotes );
                await Ui.Esperar( () => Ui.Visivel is SingleSelectableLoteListPage && Listas.Linhas().Count == 3 );
                // "BLOQUEADO" in upper case still finds only L-102, the blocked lot.
                await Listas.Pesquisar( "BLOQUEADO", l => l.Count == 1 && l[ 0 ].Contains( "L-102" ) );
                // Both words must match and one is typed without its accent; only L-101's row has
                // both.
                await Listas.Pesquisar( "em producao l-101", l => l.Count == 1 && l[ 0 ].Contains( "L-101" ) );
                // An empty search brings back every row.
                await Listas.Pesquisar( "", l => l.Count == 3 );
                await App.NavigationPopAsync();

                Ui.Tocar( AppResources.MenuListaLancamentos );
                await Ui.Esperar( () => Ui.Visivel is SingleSelectableLancamentoListPage && Listas.Linhas().Count == 2 );
                await Listas.Pesquisar( "Adubacao", l => l.Count == 1 && l[ 0 ].Contains( "Adubação" ) );
                // "07:00" matches the time that the row text shows, so the search runs over the
                // displayed text.
                await Listas.Pesquisar( "PRAGAS 07:00", l => l.Count == 1 && l[ 0 ].Contains( "Inspeção de pragas" ) );
                await Listas.Pesquisar( "", l => l.Count == 2 );
                await App.NavigationPopAsync();

                Ui.Tocar( AppResources.MenuListaPlanejamentos );
                await Ui.Esperar( () => Ui.Visivel is MultipleSelectableListPage<PlanejamentoDTO> && Listas.Linhas().Count == 2 );
                // "PLANTIO" matches plan 12 only, and the empty search below restores both plans.
                await Listas.Pesquisar( "PLANTIO", l => l.Count == 1 && l[ 0 ].Contains( "Código: 12" ) );
                await Listas.Pesquisar( "", l => l.Count == 2 );
            }
        }
    }
}
