/*
 * Each test syncs a seeded server, then feeds label texts through QrCode into a fresh
 * AtividadeLancamentoViewModel or through HomePage's QR item, and checks what was selected or
 * filled. Labels are prefixed kinds such as activity, worker, machine, lot, lot number, container
 * and location. Reading the same selectable record twice turns it off. The Ler helper asserts that
 * each read returns an empty message, so reads that are expected to be refused call
 * ReadQrCodeAsync directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Tests.Apoio;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Views;
using Xamarin.Forms;
using Xunit;

namespace FENLEVIA.App.Tests
{
    /// <summary>
    /// How QrCode reads each kind of label into an entry, as the entry form calls it: GetObject
    /// finds the record on the synced tables, ReadQrCodeAsync puts it into the entry and names the
    /// sections to refresh; and the entry that a label read on HomePage opens.
    /// </summary>
    public class QrCodeTests
    {
        /// <summary>
        /// Activity, worker, machine, discard reason, target and evaluation labels each name only
        /// their own section and set that field from the synced record.
        /// </summary>
        [Fact]
        public async Task EtiquetasDeCadastroPreenchemOCampoDoLancamento()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();
                var lancamento = new AtividadeLancamentoViewModel();

                Assert.Equal( new[] { ETableSection.Atividade }, await Ler( lancamento, "#ATV#2" ) );
                Assert.Equal( "Plantio", lancamento.Atividade.Descricao );

                Assert.Equal( new[] { ETableSection.Funcionario }, await Ler( lancamento, "#FUNC#2" ) );
                // Any other text that ends in a worker suffix names that worker.
                Assert.Equal( new[] { ETableSection.Funcionario }, await Ler( lancamento, "CRACHA#F#1" ) );
                // Workers stay selected in reading order: 2, then 1.
                Assert.Equal( new[] { 2, 1 }, lancamento.AtividadeLancamentoFuncionarios.Where( f => f.IsSelected ).Select( f => f.IdFuncionario ) );
                // A worker read again is unselected.
                await Ler( lancamento, "#FUNC#2" );
                // After worker 2 is read again, only worker 1 stays selected.
                Assert.Equal( new[] { 1 }, lancamento.AtividadeLancamentoFuncionarios.Where( f => f.IsSelected ).Select( f => f.IdFuncionario ) );

                Assert.Equal( new[] { ETableSection.Mef }, await Ler( lancamento, "#MEF#2" ) );
                Assert.Equal( new[] { "Pulverizador" }, lancamento.AtividadeLancamentoMefs.Where( m => m.IsSelected ).Select( m => m.Mef.Descricao ) );

                Assert.Equal( new[] { ETableSection.DescarteMotivo }, await Ler( lancamento, "#MDESCM#1" ) );
                Assert.Equal( ( 1, "Praga" ), ( lancamento.IdDescarteMotivo, lancamento.DescarteMotivo ) );

                Assert.Equal( new[] { ETableSection.Alvo }, await Ler( lancamento, "#ALVO#1" ) );
                Assert.Equal( ( 1, "Lagarta" ), ( lancamento.IdAlvo, lancamento.Alvo ) );

                Assert.Equal( new[] { ETableSection.Avaliacao }, await Ler( lancamento, "#ALVOAVAL#1" ) );
                Assert.Equal( ( 1, "Infestação baixa" ), ( lancamento.IdAlvoAvaliacao, lancamento.Avaliacao ) );
            }
        }

        /// <summary>
        /// A lot label selects the whole lot and a second read unselects it; a lot number label
        /// selects the lots that carry it.
        /// </summary>
        [Fact]
        public async Task EtiquetasDeLoteMarcamEDesmarcamLotesInteiros()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();
                var lancamento = new AtividadeLancamentoViewModel();

                Assert.Equal( new[] { ETableSection.Lote }, await Ler( lancamento, "#LOTE#100" ) );
                var lote = lancamento.AtividadeLancamentoLotes.Single();
                // A whole-lot read takes all of lot 100: 500 units in 10 containers, with
                // container record 30.
                Assert.Equal( ( 100, true, 500m, 10m, 30 ), ( lote.IdLote, lote.IsSelected, lote.QuantidadeMovimento, lote.QuantidadeMovimentoRecipiente, lote.Recipiente.Id ) );

                await Ler( lancamento, "#LOTE#100" );
                Assert.False( lote.IsSelected );

                // A lot number names every lot that carries it.
                Assert.Equal( new[] { ETableSection.Lote }, await Ler( lancamento, "#NLOTE#L-101" ) );
                // Lot 100 stays in the list, unselected, so only 101 is selected.
                Assert.Equal( new[] { 101 }, lancamento.AtividadeLancamentoLotes.Where( l => l.IsSelected ).Select( l => l.IdLote ) );
            }
        }

        [Fact]
        public async Task EtiquetaDeRecipienteSomaUmRecipientePorLeituraEUmaUnidadeAoFuncionario()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();
                var lancamento = new AtividadeLancamentoViewModel();

                // Lot 100 holds 500 units in 10 containers: 50 units a container.
                Assert.Equal( new[] { ETableSection.Lote }, await Ler( lancamento, "#LOTE#100#R1#F#2" ) );
                await Ler( lancamento, "#LOTE#100#R2#F#2" );
                var lote = lancamento.AtividadeLancamentoLotes.Single();
                // Two container reads at 50 each give 100 units and 2 containers; each read also
                // adds one unit to worker 2 and keeps its label text.
                Assert.Equal( ( 100m, 2m ), ( lote.QuantidadeMovimento, lote.QuantidadeMovimentoRecipiente ) );
                Assert.Equal( new[] { "#LOTE#100#R1#F#2", "#LOTE#100#R2#F#2" }, lancamento.AtividadeLancamentoQrCodes.Select( q => q.QrCode ) );
                Assert.Equal( 2m, lancamento.AtividadeLancamentoFuncionarios.Single( f => f.IdFuncionario == 2 ).Unidades );

                // The same container is counted once.
                var repetida = await lancamento.ReadQrCodeAsync( await QrCode.GetObject( "#LOTE#100#R1#F#2" ) );
                Assert.Equal( AppResources.MovimentoRecipienteQRCodeJaLido, repetida.Item1 );
                Assert.Equal( 100m, lote.QuantidadeMovimento );

                // The count goes on past a thousand units (shown as "1.000").
                for( var recipiente = 3; recipiente <= 21; recipiente++ )
                    await Ler( lancamento, "#LOTE#100#R" + recipiente );
                // Containers 3 to 21 bring the count to 21 containers, and 21 × 50 = 1050 units.
                Assert.Equal( ( 1050m, 21m ), ( lote.QuantidadeMovimento, lote.QuantidadeMovimentoRecipiente ) );

                // By lot number: lot 101 holds 300 units in 6 containers.
                await Ler( lancamento, "#NLOTE#L-101#R1" );
                var lote101 = lancamento.AtividadeLancamentoLotes.Single( l => l.IdLote == 101 );
                // One container is 300 / 6 = 50 units.
                Assert.Equal( ( 50m, 1m ), ( lote101.QuantidadeMovimento, lote101.QuantidadeMovimentoRecipiente ) );

                // Lot 999 is not on the device, so the read returns the lot-not-found message.
                var semLote = await lancamento.ReadQrCodeAsync( await QrCode.GetObject( "#LOTE#999#R1" ) );
                Assert.Equal( AppResources.MensagemQRCodeRegistroNaoEncontradoLote, semLote.Item1 );
            }
        }

        /// <summary>
        /// Location labels fill the origin lists, or the single destination record when read with
        /// destino.
        /// </summary>
        [Fact]
        public async Task EtiquetasDeLocalizacaoSaoOrigemOuDestino()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();
                var lancamento = new AtividadeLancamentoViewModel();

                Assert.Equal( new[] { ETableSection.LocalizacaoOrigem }, await Ler( lancamento, "#LOC#EA" ) );
                Assert.Equal( new[] { ETableSection.LocalizacaoSubOrigem }, await Ler( lancamento, "#LOCSUB#1" ) );
                Assert.Equal( new[] { ETableSection.LocalizacaoEspecificaOrigem }, await Ler( lancamento, "#LOCESP#1" ) );
                // Each of the three reads added one record to its own origin list.
                Assert.Equal( new[] { "Estufa A" }, lancamento.Localizacoes.Select( l => l.Descricao ) );
                Assert.Equal( new[] { "Bancada 1" }, lancamento.Localizacoessub.Select( l => l.Descricao ) );
                Assert.Equal( new[] { "Canteiro 1" }, lancamento.Localizacoesespecifica.Select( l => l.Descricao ) );
                // An origin read again is taken off.
                await Ler( lancamento, "#LOC#EA" );
                Assert.Empty( lancamento.Localizacoes );

                Assert.Equal( new[] { ETableSection.LocalizacaoDestino }, await Ler( lancamento, "#LOC#EB", destino: true ) );
                Assert.Equal( new[] { ETableSection.LocalizacaoSubDestino }, await Ler( lancamento, "#LOCSUB#2", destino: true ) );
                Assert.Equal( new[] { ETableSection.LocalizacaoEspecificaDestino }, await Ler( lancamento, "#LOCESP#2", destino: true ) );
                var destino = lancamento.AtividadeLancamentoLocalizacao;
                Assert.Equal( ( "EB", "Estufa B", 2, "Bancada 2", 2, "Canteiro 2" ),
                              ( destino.IdLocalizacao, destino.Localizacao, destino.IdLocalizacaoSub, destino.LocalizacaoSub, destino.IdLocalizacaoEspecifica, destino.LocalizacaoEspecifica ) );
                // Reading sub-location 2 as a destination leaves it out of the origin sub list.
                Assert.Empty( lancamento.Localizacoessub.Where( l => l.Id == 2 ) );
            }
        }

        /// <summary>
        /// Malformed texts throw, while a well-formed label with no matching record returns none
        /// and toasts.
        /// </summary>
        [Fact]
        public async Task TextoForaDosFormatosNaoEReconhecido()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();

                // Each text breaks the pattern in one way: no # prefix, a non-numeric id, an empty
                // id, and an id followed by a letter.
                foreach( var texto in new[] { "LOTE 100", "#MEF#trator", "#LOCSUB#", "#ALVO#1a" } )
                {
                    var erro = await Assert.ThrowsAsync<Exception>( () => QrCode.GetObject( texto ) );
                    Assert.Equal( AppResources.QRCodeNaoReconhecido, erro.Message );
                }

                // A well-formed label of a record that the sync did not bring has no record.
                Assert.Null( ( await QrCode.GetObject( "#MEF#99" ) ).Item2 );
                Assert.True( app.Toast( AppResources.MensagemQRCodeRegistroNaoEncontrado ) );
            }
        }

        [Fact]
        public async Task EtiquetasLidasNaTelaInicialComecamUmLancamentoNovo()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                await app.IniciarSincronizadoELogado();

                // An activity comes with its default worker, machine and input, as in a new entry.
                await LerNaTelaInicial( "#ATV#1" );
                await Ui.Esperar( () => Ui.Mostra( "Adubação" ) );
                Assert.True( Ui.Mostra( "Bruno Lima" ) && Ui.Mostra( "Trator 01" ) && Ui.Mostra( "Adubo NPK" ) );

                // A location's lots come selected once an activity is chosen.
                App.Current.MainPage.SendBackButtonPressed();
                await Ui.Esperar( () => Ui.Visivel is HomePage );
                // A location label opens the form before any activity is chosen.
                var formulario = await LerNaTelaInicial( "#LOC#EA" );
                var secoes = Ui.Elementos( formulario ).OfType<TableView>().Single();
                // The first cell of the first section is the activity; tapping it opens the
                // activity list.
                Ui.Tocar( secoes.Root.First().First() );
                await Ui.Esperar( () => Ui.Visivel.Title == AppResources.TitleListaAtividade );
                Ui.Tocar( "Adubação" );
                // The Observacao section appears once the form rebuilds its sections for the
                // chosen activity.
                await Ui.Esperar( () => Ui.Visivel == formulario && secoes.Root.Any( s => s.Title == AppResources.TitleObservacao ) );
                // After the activity is chosen, only lot 100 is selected.
                Assert.Equal( new[] { 100 }, formulario.AtividadeLancamento.AtividadeLancamentoLotes.Where( l => l.IsSelected ).Select( l => l.IdLote ) );
            }
        }

        /// <summary>Reads a label through HomePage's QR item; returns the entry form it opens.</summary>
        private static async Task<LancamentoAtividadePage> LerNaTelaInicial( string codigo )
        {
            // Taps the QRCode item on HomePage and feeds the scanner the label.
            Ui.Tocar( "QRCode" );
            await Scanner.Ler( codigo );
            // Waits until the form has its view model, because callers read from it right after.
            await Ui.Esperar( () => Ui.Visivel is LancamentoAtividadePage f && f.BindingContext != null );
            return (LancamentoAtividadePage)Ui.Visivel;
        }

        /// <summary>Reads a label into the entry as the form does; returns the sections to refresh.</summary>
        private static async Task<List<ETableSection>> Ler( AtividadeLancamentoViewModel lancamento, string codigo, bool destino = false )
        {
            var leitura = await lancamento.ReadQrCodeAsync( await QrCode.GetObject( codigo, true ), destino );
            // Each read through this helper must succeed with an empty message.
            Assert.Equal( "", leitura.Item1 );
            return leitura.Item2;
        }
    }
}
