/*
 * Drives the shipping of production orders end to end through the app's own pages, against the
 * test server that app.NoServidor fills and app.DoServidor reads back. Each test seeds stock
 * settings, commercial product links and order lines, syncs and logs in, then opens orders from
 * scanned labels, fills product lines from scanned lots through the quantity popup and confirms.
 * The private helpers wrap the steps the tests repeat, from scanning a label to typing into the
 * popup. They share the global Ui, Scanner and popup state, so each helper waits for the expected
 * page or popup before it returns. SemConexao swaps the host setting, so it must be awaited before
 * the next server call to get the real host back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Tests.Apoio;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Views;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace FENLEVIA.App.Tests
{
    /// <summary>
    /// Each test builds its own app with a configured server and disposes it when the using block
    /// ends.
    /// </summary>
    public class ExpedicaoTests
    {
        /// <summary>
        /// One order has two lines: product 10 with 100, and product 40 with 50, which the server
        /// links to commercial group 7. A single read of lot 100 with 150 covers both lines, and
        /// the sent lines carry 100 and 50, each in one lot selection. Confirming offline only
        /// toasts the lost connection; the next confirmation sends both lines and removes the order
        /// from the device.
        /// </summary>
        [Fact]
        public async Task ExpedeUmaOrdemLidaPorQrCodeDoLoteAteOEnvio()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                ComEstoque( app );
                app.NoServidor( "produtos/comercial", new[] { new { Id = 1, IdGrupoDeProdutoComercial = 7, IdProdutoComercial = 40, Padrao = true } } );
                app.NoServidor( "ordemproducao", new[]
                {
                    Linha( "5000-1", 5000, 1, "Muda de eucalipto", 100 ),
                    Linha( "5000-2", 5000, 2, "Muda comercial", 50, idProduto: 40 )
                } );
                await app.IniciarSincronizadoELogado();
                // An order's label, read while the server is out of reach (as the entry form reads it).
                await SemConexao( app, () => QrCode.GetObject( "#OP#5000" ) );

                // Read again with the server in reach, the same label opens ExpedicaoPage for
                // order 5000.
                var expedicao = await AbrirOrdem( "#OP#5000" );
                Assert.True( MostraOrdem( expedicao, 5000 ) );

                var produtos = await AbrirProdutos( expedicao );
                // The product page lists the 50 line before the 100 one, and later assertions on
                // Items keep that order.
                Assert.Equal( new[] { 50m, 100m }, produtos.Items.Select( i => i.PropQuantidadeSaldoAtual ) );

                await LerLote( produtos, "#LOTE#100#C1" );
                var popup = await Popup();
                // 150 is the sum of both balances (100 + 50), so nothing is left on either line.
                Quantidade( popup, "150" );
                Ui.Tocar( FontAwesome.Check, popup );

                Assert.Equal( new[] { 0m, 0m }, produtos.Items.Select( i => i.PropQuantidadeSaldoAtual ) );
                // Confirming a fully covered product list goes back to ExpedicaoPage, which then
                // marks the order with a check circle.
                Ui.Tocar( FontAwesome.Check, produtos );
                await Ui.Esperar( () => Ui.Visivel == expedicao );
                Assert.True( Ui.Mostra( FontAwesome.CheckCircle, expedicao ) );

                // Offline, confirming only raises the SemConexao toast, and the order can still be
                // confirmed right after.
                await SemConexao( app, () =>
                {
                    Ui.Tocar( FontAwesome.Check, expedicao );
                    return Task.CompletedTask;
                } );
                Ui.Tocar( FontAwesome.Check, expedicao );
                await app.EsperarToast( AppResources.ExpedicaoConcluida );

                // LotesSelecionadosExpedicao arrives as a JSON string, so it is parsed again to
                // read each line's single lot quantity.
                var enviadas = app.DoServidor( "ordemproducao/expedicao" );
                Assert.Equal( new[] { "5000-1", "5000-2" }, enviadas.Select( l => (string)l[ "Id" ] ) );
                Assert.Equal( new[] { 100m, 50m }, enviadas.Select( l => (decimal)Newtonsoft.Json.Linq.JArray.Parse( (string)l[ "LotesSelecionadosExpedicao" ] ).Single()[ "QuantidadeMovimento" ] ) );
                // A completed shipment leaves no order rows on the device.
                Assert.Equal( 0, Banco().ExecuteScalar<int>( "SELECT COUNT(*) FROM ordens_producao" ) );
            }
        }

        /// <summary>
        /// With the Expedicao setting on, the order is found by its code PV-77 in the synced table,
        /// because the server returns no orders after the sync. The toolbar item on ExpedicaoPage
        /// then reads a second order label and adds order 6001 beside 6000. The first item's
        /// product page holds a single line, which 80 units from lot 100 clear.
        /// </summary>
        [Fact]
        public async Task ComExpedicaoLigadaLeAsOrdensSincronizadasPeloCodigoDoPedidoEJuntaOutraPorQrCode()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                CrossSettings.Current.AddOrUpdateValue( "Settings_Expedicao", true );
                ComEstoque( app );
                app.NoServidor( "produtos/comercial", new[] { new { Id = 1, IdGrupoDeProdutoComercial = 7, IdProdutoComercial = 40, Padrao = true } } );
                app.NoServidor( "ordemproducao", new[]
                {
                    Linha( "6000-1", 6000, 11, "Muda comercial", 80, idProduto: 40, codigo: "PV-77" ),
                    Linha( "6001-1", 6001, 12, "Muda de eucalipto", 30 )
                } );
                await app.IniciarSincronizadoELogado();
                app.NoServidor( "ordemproducao", new object[ 0 ] ); // from now on only the synced orders have them

                var expedicao = await AbrirOrdem( "#OPCVH#PV-77" );
                // Only order 6000 carries the code PV-77.
                Assert.Equal( new[] { 6000 }, expedicao.Items.Select( o => o.IdOC ) );

                ( (IMenuItemController)expedicao.ToolbarItems.Single() ).Activate();
                await Scanner.Ler( "#OP#6001" );
                // Waits for the page to come back showing 6001 before checking that 6000 is still
                // listed.
                await Ui.Esperar( () => Ui.Visivel == expedicao && MostraOrdem( expedicao, 6001 ) );
                Assert.True( MostraOrdem( expedicao, 6000 ) );

                var produtos = await AbrirProdutos( expedicao );
                await LerLote( produtos, "#LOTE#100#C1" );
                var popup = await Popup();
                Quantidade( popup, "80" );
                Ui.Tocar( FontAwesome.Check, popup );
                Assert.Equal( 0m, produtos.Items.Single().PropQuantidadeSaldoAtual );
            }
        }

        /// <summary>
        /// Refusals on the product page: lot 102 is outside the stock situation and status set by
        /// ComEstoque, lot 100 is read from a row of another product, a popup is confirmed with no
        /// quantity, a lot is read again with nothing left, and the page is confirmed while a line
        /// still has a balance. Each refusal leaves the balances and the page unchanged.
        /// </summary>
        [Fact]
        public async Task RecusaOLoteForaDoEstoqueDeOutroProdutoSemQuantidadeOuSemSaldo()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                ComEstoque( app );
                app.NoServidor( "ordemproducao", new[]
                {
                    Linha( "7000-1", 7000, 21, "Adubo NPK", 40, idProduto: 20 ),
                    Linha( "7000-2", 7000, 22, "Muda de eucalipto", 400 )
                } );
                await app.IniciarSincronizadoELogado();
                var produtos = await AbrirProdutos( await AbrirOrdem( "#OP#7000" ) );

                await LerLote( produtos, "#LOTE#102#C1" );
                await app.EsperarToast( AppResources.LoteNaoEstaSituacaoStatusEstoque );

                // A tap on a product row starts a lot read for that row; lot 100 is not of product
                // 20, so no popup opens.
                Ui.Tocar( LinhaDoProduto( produtos, "Adubo NPK" ) );
                await Scanner.Ler( "#LOTE#100#C1" );
                await app.EsperarToast( AppResources.ExpedicaoNaoContemProdutoDoLoteInformado );
                Assert.Empty( PopupNavigation.Instance.PopupStack );

                await LerLote( produtos, "#LOTE#101#C1" );
                Ui.Tocar( FontAwesome.Check, await Popup() );
                await app.EsperarToast( AppResources.LoteNaoInformadoQuantidade );
                // Confirming without a quantity changes no balance.
                Assert.Equal( new[] { 40m, 400m }, produtos.Items.Select( i => i.PropQuantidadeSaldoAtual ) );

                await LerLote( produtos, "#LOTE#101#C1" );
                var popup = await Popup();
                Quantidade( popup, "500" );
                Ui.Tocar( FontAwesome.Check, popup );
                // Entering 500 takes only 300 from the eucalyptus line (400 to 100), and the
                // fertilizer line keeps its 40.
                Assert.Equal( new[] { 40m, 100m }, produtos.Items.Select( i => i.PropQuantidadeSaldoAtual ) );

                await LerLote( produtos, "#LOTE#101#C1" );
                // The second read of lot 101 is refused and opens no popup.
                await app.EsperarToast( AppResources.LoteSelecionadoSemSaldo );
                Assert.Empty( PopupNavigation.Instance.PopupStack );

                await LerLote( produtos, "#LOTE#100#C1" );
                popup = await Popup();
                // 100 clears what is left on the eucalyptus line.
                Quantidade( popup, "100" );
                Ui.Tocar( FontAwesome.Check, popup );
                // Counted before the tap, so the wait below needs a new toast rather than the one
                // from the second read of lot 101.
                var vezes = app.Saida.Count( l => l == "toast: " + AppResources.LoteSelecionadoSemSaldo );
                // A tap on the row whose balance is now zero repeats that toast, and the product
                // page stays.
                Ui.Tocar( LinhaDoProduto( produtos, "Muda de eucalipto" ) );
                await Ui.Esperar( () => app.Saida.Count( l => l == "toast: " + AppResources.LoteSelecionadoSemSaldo ) > vezes );
                Assert.Same( produtos, Ui.Visivel );

                // The fertilizer line still holds 40, so confirming is refused and the page stays.
                Ui.Tocar( FontAwesome.Check, produtos );
                await app.EsperarToast( AppResources.MensagemExpedicaoParcialAindaPossuiSaldo );
                Assert.Same( produtos, Ui.Visivel );
            }
        }

        /// <summary>
        /// One line of 20 has order code PV-80, and the server answers the shipping post with an
        /// error list. Confirming before any lot is read is refused. Then 15 and 5 from lot 100,
        /// the second read by lot number, close the balance. The server's error text is shown
        /// instead of the completion toast, and the order row stays on the device.
        /// </summary>
        [Fact]
        public async Task SaldoParcialNaoSeConfirmaNemSeEnviaERecusaDoServidorMostraSuaMensagem()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                ComEstoque( app );
                app.NoServidor( "ordemproducao", new[] { Linha( "8000-1", 8000, 31, "Muda de eucalipto", 20, codigo: "PV-80" ) } );
                // Whatever is posted, the server answers with this Errors list.
                app.NoServidor( "ordemproducao/expedicao", new { Errors = new[] { "Pedido PV-80 já faturado" } } );
                await app.IniciarSincronizadoELogado();
                // Looking up an order-code label also needs the server: offline it only raises
                // SemConexao.
                await SemConexao( app, () => QrCode.GetObject( "#OPCVH#PV-80" ) );
                var expedicao = await AbrirOrdem( "#OPCVH#PV-80" );

                Ui.Tocar( FontAwesome.Check, expedicao );
                await app.EsperarToast( AppResources.MensagemExpedicaoParcialAindaPossuiSaldo );

                var produtos = await AbrirProdutos( expedicao );
                await LerLote( produtos, "#LOTE#100#C1" );
                var popup = await Popup();
                Quantidade( popup, "15" );
                Ui.Tocar( FontAwesome.Check, popup );
                Ui.Tocar( FontAwesome.Check, produtos );
                // The count waits for 2 because the refusal before any lot was read already
                // counted one, and 15 of 20 still leaves 5.
                await Ui.Esperar( () => app.Saida.Count( l => l == "toast: " + AppResources.MensagemExpedicaoParcialAindaPossuiSaldo ) == 2 );
                Assert.Same( produtos, Ui.Visivel );

                // A label with the lot's number instead of its id reads the same lot.
                Ui.Tocar( LinhaDoProduto( produtos, "Muda de eucalipto" ) );
                await Scanner.Ler( "#NLOTE#L-100#C2" );
                popup = await Popup();
                Quantidade( popup, "5" );
                Ui.Tocar( FontAwesome.Check, popup );
                // Both reads land on the same line as separate lot selections, in reading order.
                Assert.Equal( new[] { 15m, 5m }, produtos.Items.Single().OLotesSelecionadosExpedicao.Select( l => l.QuantidadeMovimento ) );
                Ui.Tocar( FontAwesome.Check, produtos );
                await Ui.Esperar( () => Ui.Visivel == expedicao );

                Ui.Tocar( FontAwesome.Check, expedicao );
                await app.EsperarToast( "Pedido PV-80 já faturado" );
                Assert.False( app.Toast( AppResources.ExpedicaoConcluida ) );
                // The refused send keeps the order row for 8000 on the device.
                Assert.Equal( 1, Banco().ExecuteScalar<int>( "SELECT COUNT(*) FROM ordens_producao WHERE IdOC = 8000" ) );
            }
        }

        /// <summary>
        /// Does this with the server out of reach: the toast SemConexao shows, with no loading left
        /// open; then the server is in reach again.
        /// </summary>
        private static async Task SemConexao( Aplicativo app, Func<Task> acao )
        {
            // The current host is kept so it can be put back after the action.
            var host = CrossSettings.Current.GetValueOrDefault( "Setttings_Host", null );
            // Points the host at an address where the test expects no connection, so any server
            // call made by acao fails.
            CrossSettings.Current.AddOrUpdateValue( "Setttings_Host", "http://127.0.0.1:9" );
            // Counting first means the wait only accepts a toast raised by acao.
            var vezes = app.Saida.Count( l => l == "toast: " + AppResources.SemConexao );
            await acao();
            await Ui.Esperar( () => app.Saida.Count( l => l == "toast: " + AppResources.SemConexao ) > vezes );
            // The failed call must not leave the app's loading indicator open.
            Assert.Null( Aplicativo.Carregando );
            CrossSettings.Current.AddOrUpdateValue( "Setttings_Host", host );
        }

        /// <summary>
        /// Returns the first label whose trimmed text equals the product's description; the tests
        /// tap it to start a lot read for that row.
        /// </summary>
        private static Label LinhaDoProduto( ExpedicaoProdutosPage produtos, string descricao )
        {
            return Ui.Elementos( produtos ).OfType<Label>().First( l => l.Text?.Trim() == descricao );
        }

        /// <summary>
        /// True when ExpedicaoPage shows a label that starts with the order's code line.
        /// </summary>
        private static bool MostraOrdem( ExpedicaoPage expedicao, int idOc )
        {
            return Ui.Elementos( expedicao ).OfType<Label>().Any( l => l.Text != null && l.Text.StartsWith( "Código OP: " + idOc ) );
        }

        /// <summary>
        /// Sets the stock situation and status a lot must have; lot 102 is refused against this
        /// setting.
        /// </summary>
        private static void ComEstoque( Aplicativo app )
        {
            app.NoServidor( "config/situacaostatusestoque", new { Situacao = "1", Status = "1" } );
        }

        /// <summary>
        /// Builds one order line as the server sends it. Id joins the order and line numbers, the
        /// product defaults to 10, and codigo (the code an #OPCVH# label reads) defaults to none.
        /// The dates fall three days before and five days after today.
        /// </summary>
        private static object Linha( string id, int idOc, int idPedidoDeVendaProduto, string descricao, decimal saldo, int idProduto = 10, string codigo = null )
        {
            return new
            {
                Id = id, IdOC = idOc, Situacao = 0, Empresa = 1, IdCliente = 7, IdVendedor = 3,
                DataAbertura = DateTime.Today.AddDays( -3 ), DataEntrega = DateTime.Today.AddDays( 5 ),
                NomeCliente = "Fazenda Serra", NomeVendedor = "Carla", CodigoRetornoIntegracao = codigo,
                IdProduto = idProduto, IdPedidoDeVendaProduto = idPedidoDeVendaProduto, DescricaoProduto = descricao, QuantidadeSaldo = saldo
            };
        }

        /// <summary>
        /// Reads an order label through the visible page's QRCode item and waits for the shipping
        /// page it opens.
        /// </summary>
        private static async Task<ExpedicaoPage> AbrirOrdem( string codigo )
        {
            Ui.Tocar( "QRCode" );
            await Scanner.Ler( codigo );
            await Ui.Esperar( () => Ui.Visivel is ExpedicaoPage );
            return (ExpedicaoPage)Ui.Visivel;
        }

        /// <summary>
        /// Opens the product page of the first order item by tapping its description.
        /// </summary>
        private static async Task<ExpedicaoProdutosPage> AbrirProdutos( ExpedicaoPage expedicao )
        {
            Ui.Tocar( Ui.ComTexto( expedicao.Items[ 0 ].Descricao, expedicao ).First() );
            await Ui.Esperar( () => Ui.Visivel is ExpedicaoProdutosPage );
            return (ExpedicaoProdutosPage)Ui.Visivel;
        }

        /// <summary>
        /// Single throws unless the page has exactly one toolbar item; activating it starts the
        /// scanner that Scanner.Ler then feeds.
        /// </summary>
        private static async Task LerLote( ContentPage pagina, string codigo )
        {
            ( (IMenuItemController)pagina.ToolbarItems.Single() ).Activate();
            await Scanner.Ler( codigo );
        }

        /// <summary>
        /// Waits until the lot popup is on top of the popup stack, then returns it.
        /// </summary>
        private static async Task<ExpedicaoProdutosPopUpLotePage> Popup()
        {
            await Ui.Esperar( () => PopupNavigation.Instance.PopupStack.LastOrDefault() is ExpedicaoProdutosPopUpLotePage );
            return (ExpedicaoProdutosPopUpLotePage)PopupNavigation.Instance.PopupStack.Last();
        }

        /// <summary>Types the quantity as a user does: the entry takes the focus, then gives it up.</summary>
        private static void Quantidade( ExpedicaoProdutosPopUpLotePage popup, string quantidade )
        {
            // The popup's first entry is the quantity.
            var entrada = (IVisualElementController)Ui.Elementos( popup ).OfType<Entry>().First();
            entrada.SetValueFromRenderer( VisualElement.IsFocusedPropertyKey, true );
            Ui.Escrever( "0", quantidade, popup );
            entrada.SetValueFromRenderer( VisualElement.IsFocusedPropertyKey, false );
        }

        /// <summary>
        /// Uses the app's own SQLite connection, resolved through its service locator, so queries
        /// see what the app wrote.
        /// </summary>
        private static SQLiteConnection Banco() => Utilities.Resolver.Resolve<Abstractions.Services.ISqlService>().GetConnection();
    }
}
