/*
 * Tests the app's SQLite layer through the same container and services the program builds: schema
 * creation and renewal when the build changes, the rules that refuse an entry on save, employee
 * sync and login, and the full lot query after a sync. Each test creates an Aplicativo first and
 * then calls Banco.Iniciar, which composes the container and runs the update tasks that create the
 * tables. Banco reads the database file in that Aplicativo's folder directly to count rows and
 * list tables. Validacao builds activities, lots and entries in memory and runs the validator that
 * the entry picks for its activity, returning its messages in rule order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Desktop;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Services.Validators;
using FENLEVIA.App.Tests.Apoio;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using Plugin.Settings.Abstractions;
using SQLite;
using Unity;
using Xunit;

namespace FENLEVIA.App.Tests
{
    /// <summary>
    /// The schema that the start creates and a new build renews.
    /// </summary>
    public class EsquemaTests
    {
        /// <summary>
        /// Every table the schema must hold. Both sides are sorted before comparing, so order here
        /// does not matter, but a table added to or dropped from the schema must be added or
        /// dropped here too.
        /// </summary>
        private static readonly string[] Tabelas =
        {
            "alvos", "alvos_avaliacoes", "atividades", "atividade_funcionarios", "atividades_mefs", "atividades_grupo_mefs", "atividade_grupo",
            "atividade_grupo_funcionarios", "historicos_lotes", "planejamentos", "images", "colunas_personalizadas",
            "atividade_lancamento_colunas_personalizadas", "atividade_lancamentos", "atividade_lancamento_localizacoes",
            "atividade_lancamento_funcionarios", "atividade_lancamento_lotes", "atividade_lancamento_mefs", "atividade_lancamento_produtos",
            "ciclos_produtivos", "ciclos_produtivos_produto", "descarte_motivos", "empresas", "estagios", "funcionarios", "localizacao",
            "localizacao_especifica", "localizacao_sub", "lotes", "lote_localizacao", "mefs", "produtos", "produtos_poratividade",
            "produtos_composicao", "produtos_resultado_colheita", "situacao", "status", "requisicoes", "permissoes", "atividade_lancamento_qrcode",
            "ordens_producao", "produtos_comercial"
        };

        /// <summary>
        /// A fresh data folder has no stored build, so the first update run must create the whole
        /// schema and then record the current build.
        /// </summary>
        [Fact]
        public void PrimeiraExecucaoCriaTodasAsTabelasEGuardaABuild()
        {
            using( var app = new Aplicativo() )
            {
                var container = Banco.Iniciar();

                // sqlite_sequence is SQLite's own bookkeeping table, created when a table uses
                // AUTOINCREMENT, so it is removed before comparing. Except also drops duplicate
                // names.
                Assert.Equal( Tabelas.OrderBy( t => t ), Banco.Tabelas( app ).Except( new[] { "sqlite_sequence" } ).OrderBy( t => t ) );
                // The empty-string default makes the check fail if the update run never wrote the
                // key at all.
                Assert.Equal( container.Resolve<IAppInfoService>().Build, container.Resolve<ISettings>().GetValueOrDefault( Constants.LastBuildKey, string.Empty ) );
            }
        }

        /// <summary>
        /// A changed build clears the reference tables filled by the sync but keeps what the device
        /// recorded itself.
        /// </summary>
        [Fact]
        public async Task NovaBuildRenovaAsTabelasDeReferenciaEMantemOsLancamentos()
        {
            using( var app = new Aplicativo() )
            {
                var container = Banco.Iniciar();
                var settings = container.Resolve<ISettings>();
                // One company and one activity stand for the reference data that a new build is
                // expected to empty.
                await container.Resolve<IEmpresaService>().Populate( new[] { new Empresa { Id = 1, Codigo = 1, Nome = "Viveiro Boa Muda" } } );
                var atividade = Validacao.Atividade( AtividadePadrao.Normal );
                await container.Resolve<IAtividadeService>().Populate( new[] { atividade } );
                // The entry is mapped to its DTO and saved through the service, as the form saves
                // it, so its lots and employees land in their own tables.
                var lancamento = Mapper.Map<AtividadeLancamentoViewModel, AtividadeLancamentoDTO>( Validacao.Lancamento( atividade, Validacao.Lote( 100 ) ) );
                lancamento.AtividadeLancamentoQrCodes.Add( new AtividadeLancamentoQrCode { QrCode = "#LOTE#100" } );
                lancamento.AtividadeLancamentoColunasPersonalizadas.Add( new AtividadeLancamentoColunasPersonalizadasDTO { IdColuna = 1, Valor = "12" } );
                await container.Resolve<IAtividadeLancamentoService>().SaveAtividadeLancamento( lancamento );
                await container.Resolve<IImageService>().UpsertAsync( new MPImage { IdVinculo = lancamento.Id, Path = "foto.png" } );
                await container.Resolve<ILoteHistoricoService>().UpsertAsync( new LoteHistorico { Id = "nota", IdLote = 100, Historico = "Folhas amareladas" } );
                // What the device recorded beside its entries: QR codes, custom-column values, photos and lot notes.
                string[] gravados = { "atividade_lancamento_qrcode", "atividade_lancamento_colunas_personalizadas", "images", "historicos_lotes" };

                // The same build again: nothing is renewed.
                General.PerformUpdateTasks( settings, container.Resolve<IAppInfoService>(), container.Resolve<IDatabaseService>() );
                // The tuple is (companies, activities, entries, entry lots, entry employees). With
                // the stored build equal to the current one, every count stays at 1.
                Assert.Equal( ( 1, 1, 1, 1, 1 ), Banco.Linhas( app ) );

                // Storing an older build makes the next update run see a build change.
                settings.AddOrUpdateValue( Constants.LastBuildKey, "0.0.0.1" );
                General.PerformUpdateTasks( settings, container.Resolve<IAppInfoService>(), container.Resolve<IDatabaseService>() );

                // Companies and activities fall to 0, while the entry and its lot and employee
                // rows stay at 1.
                Assert.Equal( ( 0, 0, 1, 1, 1 ), Banco.Linhas( app ) );
                // The QR code, custom-column value, photo and lot note survive too, one row each.
                Assert.All( gravados, tabela => Assert.Equal( 1, Listas.Contar( app, tabela ) ) );
                // The update run overwrites the stored build with the current one, so a further
                // run would renew nothing.
                Assert.Equal( container.Resolve<IAppInfoService>().Build, settings.GetValueOrDefault( Constants.LastBuildKey, string.Empty ) );
                // Renewal leaves the same set of tables behind, with none dropped and none
                // missing.
                Assert.Equal( Tabelas.OrderBy( t => t ), Banco.Tabelas( app ).Except( new[] { "sqlite_sequence" } ).OrderBy( t => t ) );
            }
        }
    }

    /// <summary>
    /// The rules with which the entry form's save refuses an entry.
    /// </summary>
    public class ValidacaoTests
    {
        /// <summary>
        /// The validator's messages are compared as literal text, so rewording them there breaks
        /// these tests.
        /// </summary>
        private static readonly string PlantioRepetido = "Já existe uma atividade de PLANTIO para este lote de produção";
        private static readonly string DataDaLocalizacao = "A data do lançamento da atividade deve ser maior que a ultima data da localização";

        [Fact]
        public async Task PlantioRecusaUmSegundoPlantioDoMesmoLote()
        {
            using( var app = new Aplicativo() )
            {
                var container = Banco.Iniciar();
                var plantio = Validacao.Atividade( AtividadePadrao.Plantio );
                await container.Resolve<IAtividadeService>().Populate( new[] { plantio } );

                var primeiro = Validacao.Lancamento( plantio, Validacao.Lote( 101, situacao: 0 ) );
                Assert.Empty( Validacao.Erros( container, primeiro ) );
                // Saving through the service puts the planting in the database, which the repeat
                // check reads.
                await container.Resolve<IAtividadeLancamentoService>().SaveAtividadeLancamento( Mapper.Map<AtividadeLancamentoViewModel, AtividadeLancamentoDTO>( primeiro ) );

                // A new entry for lot 101 gets only the repeat message, because the first planting
                // is now stored for that lot.
                Assert.Equal( new[] { PlantioRepetido }, Validacao.Erros( container, Validacao.Lancamento( plantio, Validacao.Lote( 101, situacao: 0 ) ) ) );
                // The saved planting itself, opened again, and another lot are not repeats.
                Assert.Empty( Validacao.Erros( container, primeiro ) );
                Assert.Empty( Validacao.Erros( container, Validacao.Lancamento( plantio, Validacao.Lote( 103, situacao: 0 ) ) ) );
            }
        }

        /// <summary>
        /// The discard date must come strictly after the lot's most recent location, not merely
        /// after any of its locations.
        /// </summary>
        [Fact]
        public async Task DescarteExigeOMotivoEUmaDataDepoisDaUltimaLocalizacaoDoLote()
        {
            using( var app = new Aplicativo() )
            {
                var container = Banco.Iniciar();
                var hoje = DateTime.Today;
                // Lot 100 has locations 20 and 5 days ago, so its most recent is 5 days ago. Lot
                // 101's location today does not block the entry, since the entry holds only lot
                // 100.
                await container.Resolve<ILoteLocalizacaoService>().Populate( new[]
                {
                    new LoteLocalizacao { Id = 1, IdLote = 100, IdLocalizacao = "EA", DataInicial = hoje.AddDays( -20 ) },
                    new LoteLocalizacao { Id = 2, IdLote = 100, IdLocalizacao = "EB", DataInicial = hoje.AddDays( -5 ) },
                    new LoteLocalizacao { Id = 3, IdLote = 101, IdLocalizacao = "EB", DataInicial = hoje }
                } );
                var descarte = Validacao.Atividade( AtividadePadrao.Descarte );

                var lancamento = Validacao.Lancamento( descarte, Validacao.Lote( 100 ) );
                // Ten days ago is after the older location but before the latest one, so the date
                // rule fails alongside the missing reason.
                lancamento.DataInicial = hoje.AddDays( -10 );
                Assert.Equal( new[] { "Motivo do descarte é obrigatório", DataDaLocalizacao }, Validacao.Erros( container, lancamento ) );

                lancamento.IdDescarteMotivo = 1;
                // A date equal to the latest location, 5 days ago, still fails: the comparison is
                // strict.
                lancamento.DataInicial = hoje.AddDays( -5 );
                Assert.Equal( new[] { DataDaLocalizacao }, Validacao.Erros( container, lancamento ) );

                // One day after the latest location passes, and the reason is already set.
                lancamento.DataInicial = hoje.AddDays( -4 );
                Assert.Empty( Validacao.Erros( container, lancamento ) );
            }
        }

        /// <summary>
        /// A single entry that breaks several general rules gets every message at once, in a fixed
        /// order.
        /// </summary>
        [Fact]
        public void OValidadorGeralReuneCadaExigenciaDaAtividadeNaOrdemDasRegras()
        {
            using( var app = new Aplicativo() )
            {
                var container = Banco.Iniciar();
                var adubacao = Validacao.Atividade( AtividadePadrao.Normal );
                // Giving the activity an input makes a selected product with that id required.
                adubacao.IdInsumo = 20;

                // Lot 102 is built with a situation that does not allow activities, which gives
                // the first message.
                var lancamento = Validacao.Lancamento( adubacao, Validacao.Lote( 102, situacaoPermiteAtividade: false ) );
                lancamento.AtividadeLancamentoFuncionarios.Clear();
                lancamento.IdAlvo = 1;
                // The end time becomes 07:59 against an 08:00 start, which gives the last message.
                lancamento.HoraFinal = lancamento.HoraInicial - TimeSpan.FromMinutes( 1 );
                Assert.Equal( new[]
                {
                    "Situação do lote não permite lançamento de atividade",
                    "Necessário informar funcionários para o lançamento da atividade",
                    "Necessário informar alvo para o lançamento da atividade",
                    "Necessário informar o produto vinculado à atividade",
                    "O horário final do lançamento da atividade deve ser maior que o horário inicial"
                }, Validacao.Erros( container, lancamento ) );

                // A fresh entry on a lot whose situation allows activities, with input 20 selected
                // at quantity 3, clears the situation, employee, product and time messages.
                lancamento = Validacao.Lancamento( adubacao, Validacao.Lote( 100 ) );
                lancamento.AtividadeLancamentoProdutos.Add( new AtividadeLancamentoProdutoViewModel { Produto = new Produto { Id = 20 }, IdProduto = 20, IsSelected = true, Quantidade = 3 } );
                Assert.Empty( Validacao.Erros( container, lancamento ) );
            }
        }

        /// <summary>
        /// Harvest and transformation share the same rules, so both kinds run through one loop.
        /// </summary>
        [Fact]
        public void ColheitaETransformacaoExigemLoteEmProducaoQuantidadeColhidaEONumeroDeLoteReservadoLido()
        {
            using( var app = new Aplicativo() )
            {
                var container = Banco.Iniciar();
                foreach( var padrao in new[] { AtividadePadrao.Colheita, AtividadePadrao.Transformacao } )
                {
                    var colheita = Validacao.Atividade( padrao );
                    // With this flag set, every selected product must carry the reserved lot
                    // number read from a QR code.
                    colheita.QRCodeNumeroLoteReservado = true;
                    // The lot is built as not in production, which gives the first message.
                    var lancamento = Validacao.Lancamento( colheita, Validacao.Lote( 100, emProducao: false ) );
                    // The product is selected but has no quantity and no reading, which gives the
                    // second and third messages.
                    var produto = new AtividadeLancamentoProdutoViewModel { Produto = new Produto { Id = 10 }, IdProduto = 10, IsSelected = true };
                    lancamento.AtividadeLancamentoProdutos.Add( produto );

                    Assert.Equal( new[]
                    {
                        "Lote não se encontra em Produção",
                        "Necessário informar a quantidade de colheita",
                        Resources.AppResources.MensagemLeituraQRCodeNumeroLoteReservadoObrigatorio
                    }, Validacao.Erros( container, lancamento ) );

                    // The lot's situation is changed in place, so the entry already holding that
                    // lot sees the change.
                    lancamento.AtividadeLancamentoLotes.Single().Lote.SituacaoProducao = true;
                    produto.Quantidade = 40;
                    produto.QRCodeNumeroLoteReservado = "L-900";
                    // Production, a quantity of 40 and a read lot number together clear all three
                    // messages.
                    Assert.Empty( Validacao.Erros( container, lancamento ) );

                    // A product left unselected needs no reading.
                    lancamento.AtividadeLancamentoProdutos.Add( new AtividadeLancamentoProdutoViewModel { Produto = new Produto { Id = 11 }, IdProduto = 11 } );
                    // The added product leaves IsSelected unset, and the test expects no messages
                    // for it.
                    Assert.Empty( Validacao.Erros( container, lancamento ) );
                }
            }
        }

        /// <summary>
        /// A stage change needs a chosen stage, and every selected lot planted before the entry's
        /// date.
        /// </summary>
        [Fact]
        public void AlteracaoDeEstagioExigeOEstagioELotesPlantados()
        {
            using( var app = new Aplicativo() )
            {
                var container = Banco.Iniciar();
                var alteracao = Validacao.Atividade( AtividadePadrao.AlteracaoEstagio );

                // With no planting date, lot 101 fails both the planting-date rule and the planted
                // rule, and no stage is chosen.
                var lancamento = Validacao.Lancamento( alteracao, Validacao.Lote( 101, plantio: null ) );
                Assert.Equal( new[]
                {
                    "Estágio é obrigatório",
                    "A data do lançamento da atividade deve ser maior que a data de plantio dos lotes",
                    "Os lotes devem estar plantados para alterar o estágio"
                }, Validacao.Erros( container, lancamento ) );

                // Lot 100 keeps the default planting date from Validacao.Lote, so this passes only
                // while today is after that date.
                lancamento = Validacao.Lancamento( alteracao, Validacao.Lote( 100 ) );
                lancamento.AtividadeLancamentoLocalizacao.IdEstagio = 2;
                Assert.Empty( Validacao.Erros( container, lancamento ) );

                // Every selected lot, not only one, must be planted before the entry's date.
                lancamento = Validacao.Lancamento( alteracao, Validacao.Lote( 100 ), Validacao.Lote( 102, plantio: DateTime.Today.AddDays( 1 ).ToString( "yyyy-MM-dd" ) ) );
                lancamento.AtividadeLancamentoLocalizacao.IdEstagio = 2;
                Assert.Equal( new[] { "A data do lançamento da atividade deve ser maior que a data de plantio dos lotes" }, Validacao.Erros( container, lancamento ) );
            }
        }

        /// <summary>
        /// No lot locations are stored, and the entry for this kind of activity gets no messages.
        /// </summary>
        [Fact]
        public void AlteracaoDeEmpresaSemLocalizacaoNaoPedeADataDaLocalizacao()
        {
            using( var app = new Aplicativo() )
            {
                var container = Banco.Iniciar();
                var lancamento = Validacao.Lancamento( Validacao.Atividade( AtividadePadrao.AlteracaoDeEmpresa ), Validacao.Lote( 100 ) );
                Assert.Empty( Validacao.Erros( container, lancamento ) );
            }
        }
    }

    /// <summary>
    /// The employees of the sync and the login that looks them up.
    /// </summary>
    public class FuncionarioTests
    {
        /// <summary>
        /// Each Populate call stores the employees it is given. The test checks how permissions and
        /// the employee list change across three calls.
        /// </summary>
        [Fact]
        public async Task PopulateSubstituiAsPermissoesEMantemAsGuardadasQuandoNenhumaVem()
        {
            using( var app = new Aplicativo() )
            {
                var container = Banco.Iniciar();
                var funcionarios = container.Resolve<IFuncionarioService>();

                await funcionarios.Populate( new[] { Funcionario( 1, "ana@viveiro.test", "mnuPlantiPlanejamento" ) } );
                // Employee 1 comes again with a different permission, and employee 2 comes with
                // none.
                await funcionarios.Populate( new[] { Funcionario( 1, "ana@viveiro.test", "mnuPlantiPlanejamento_Lancar" ), Funcionario( 2, "bruno@viveiro.test" ) } );

                // The earlier permission is gone, so Populate replaced employee 1's permissions
                // rather than adding to them.
                Assert.False( await funcionarios.HasPermission( 1, "mnuPlantiPlanejamento" ) );
                Assert.True( await funcionarios.HasPermission( 1, "mnuPlantiPlanejamento_Lancar" ) );
                Assert.Equal( new[] { 1, 2 }, ( await funcionarios.GetAllAsync() ).Select( f => f.Id ).OrderBy( i => i ) );

                // Only employee 2 comes, with no permissions. Employee 1 drops out of the list,
                // but its stored permission is still found by HasPermission.
                await funcionarios.Populate( new[] { Funcionario( 2, "bruno@viveiro.test" ) } );
                Assert.True( await funcionarios.HasPermission( 1, "mnuPlantiPlanejamento_Lancar" ) );
                Assert.Equal( new[] { 2 }, ( await funcionarios.GetAllAsync() ).Select( f => f.Id ) );
            }
        }

        /// <summary>
        /// Login matches by email and by the stored hash string, so callers must hash the password
        /// before calling Authenticate.
        /// </summary>
        [Fact]
        public async Task AuthenticateEncontraOFuncionarioPeloEmailEPeloHashSha1DaSenha()
        {
            using( var app = new Aplicativo() )
            {
                var container = Banco.Iniciar();
                var funcionarios = container.Resolve<IFuncionarioService>();
                // The stored email has capitals while the logins below use lower case, so this
                // test expects the email match to ignore case.
                var ana = Funcionario( 1, "Ana@Viveiro.test" );
                ana.Senha = "3decd49a6c6dce88c16a85b9a8e42b51aa36f1e2";
                await funcionarios.Populate( new[] { ana, Funcionario( 2, "bruno@viveiro.test" ) } );

                Assert.Equal( ana.Senha, SHA1Crypto.GenerateHash( "senha123" ) );
                Assert.Equal( 1, ( await funcionarios.Authenticate( "ana@viveiro.test", SHA1Crypto.GenerateHash( "senha123" ) ) )?.Id );
                // The plain password does not match, because Authenticate compares what it is
                // given with the stored hash as it stands.
                Assert.Null( await funcionarios.Authenticate( "ana@viveiro.test", "senha123" ) );
                Assert.Null( await funcionarios.Authenticate( "ana@viveiro.test", SHA1Crypto.GenerateHash( "senha124" ) ) );
                // The right password under another employee's email fails, because the hash
                // belongs to employee 1 only.
                Assert.Null( await funcionarios.Authenticate( "bruno@viveiro.test", SHA1Crypto.GenerateHash( "senha123" ) ) );
            }
        }

        /// <summary>
        /// Builds an employee whose name is its email, with each given permission granted and tied
        /// to that employee's id.
        /// </summary>
        private static Funcionario Funcionario( int id, string email, params string[] permissoes )
        {
            return new Funcionario
            {
                Id = id, Nome = email, Email = email, Empresa = 1,
                Permissoes = permissoes.Select( p => new Permissao { IdFuncionario = id, Referencia = p, Valor = true } ).ToList()
            };
        }
    }

    /// <summary>
    /// The lots as the sync stores them and the lists read them.
    /// </summary>
    public class LoteTests
    {
        /// <summary>
        /// Runs a real sync against the fake server, then reads lot 100 back with its related names
        /// joined in.
        /// </summary>
        [Fact]
        public async Task ConsultaCompletaTrazOLoteComProdutoEmpresaSituacaoCicloEALocalizacaoMaisRecente()
        {
            using( var app = new Aplicativo().ComServidor().Configurado() )
            {
                var hoje = DateTime.Today;
                // Location 1 is dated 3 days ago and location 2 is dated 30 days ago. The expected
                // location is EB, the one with the later date, even though EA has the higher id.
                app.NoServidor( "lotes/localizacoes", new[]
                {
                    new { Id = 1, IdLote = 100, IdLocalizacao = "EB", IdSubLocalizacao = 2, IdLocalizacaoEspecifica = 2, IdEstagio = 2, DataInicial = hoje.AddDays( -3 ) },
                    new { Id = 2, IdLote = 100, IdLocalizacao = "EA", IdSubLocalizacao = 1, IdLocalizacaoEspecifica = 1, IdEstagio = 1, DataInicial = hoje.AddDays( -30 ) }
                } );
                // Lot 104 belongs to company 2, and lot 105 has no production cycle. The test
                // expects neither to come back.
                app.NoServidor( "lotes", new object[]
                {
                    new { Id = 100, Empresa = 1, NrLote = "L-100", IdProduto = 10, IdSituacao = 1, IdStatus = 1, IdRecipiente = 30, IdCicloProdutivo = 1, Quantidade = 500 },
                    new { Id = 104, Empresa = 2, NrLote = "L-104", IdProduto = 10, IdSituacao = 1, IdCicloProdutivo = 1 },
                    new { Id = 105, Empresa = 1, NrLote = "L-105", IdProduto = 10, IdSituacao = 1 }
                } );
                // The app must be started before the sync, and the success toast shows that the
                // sync wrote the data read below.
                app.Iniciar();
                await app.Sincronizar();
                Assert.True( app.Toast( Resources.AppResources.SyncingComplete ) );

                var lotes = Resolver.Resolve<ILoteRepository>();
                var lote = await lotes.GetFullByIdAsync( 100 );
                // The expected text values in this tuple come from reference tables filled by the
                // same sync, not from the lot row.
                Assert.Equal( ( "L-100", 500m, "Muda de eucalipto", "Tubete 50 cm³", "Em produção", true, true, "Disponível", "Mudas de eucalipto" ),
                              ( lote.NrLote, lote.Quantidade, lote.Produto, lote.Recipiente, lote.Situacao, lote.SituacaoProducao, lote.SituacaoAtividade, lote.Status, lote.CicloProdutivo ) );
                Assert.Equal( ( "EB", "Estufa B", 2, "Bancada 2", "Rustificação" ), ( lote.LocalizacaoId, lote.Localizacao, lote.LocalizacaoSubId, lote.LocalizacaoSub, lote.Estagio ) );

                // A lot of a company that the device does not hold, or without a cycle, is not listed.
                Assert.Null( await lotes.GetFullByIdAsync( 104 ) );
                Assert.Null( await lotes.GetFullByIdAsync( 105 ) );
                // The full list applies the same filter as the single lookup, so only lot 100
                // remains.
                Assert.Equal( new[] { 100 }, ( await lotes.GetFullAllAsync() ).Select( l => l.Id ) );
            }
        }
    }

    /// <summary>
    /// The container of the program on the test's own data folder, with the schema of the start.
    /// </summary>
    internal static class Banco
    {
        /// <summary>
        /// Composes the program's container and runs the update tasks once, which create the schema
        /// and store the build.
        /// </summary>
        public static UnityContainer Iniciar()
        {
            var container = CompositionRoot.Create();
            General.PerformUpdateTasks( container.Resolve<ISettings>(), container.Resolve<IAppInfoService>(), container.Resolve<IDatabaseService>() );
            return container;
        }

        /// <summary>The rows of the companies, the activities, the entries, their lots and their employees.</summary>
        public static (int, int, int, int, int) Linhas( Aplicativo app )
        {
            using( var banco = new SQLiteConnection( Path.Combine( app.Pasta, "fenlevia.db3" ) ) )
            {
                // The table name is joined into the SQL, and only the fixed names below are passed
                // to it.
                int Contar( string tabela ) => banco.ExecuteScalar<int>( "SELECT COUNT(*) FROM " + tabela );
                return ( Contar( "empresas" ), Contar( "atividades" ), Contar( "atividade_lancamentos" ), Contar( "atividade_lancamento_lotes" ),
                         Contar( "atividade_lancamento_funcionarios" ) );
            }
        }

        /// <summary>
        /// sqlite_master holds one row per table, so this returns the names of the tables present
        /// in the file.
        /// </summary>
        public static List<string> Tabelas( Aplicativo app )
        {
            using( var banco = new SQLiteConnection( Path.Combine( app.Pasta, "fenlevia.db3" ) ) )
                return banco.QueryScalars<string>( "SELECT name FROM sqlite_master WHERE type = 'table'" );
        }
    }

    /// <summary>
    /// Entries as the form fills them in, and the validator that its save runs.
    /// </summary>
    internal static class Validacao
    {
        /// <summary>
        /// The id is 50 plus the kind's enum value, so each kind gets its own id. Lots are always
        /// asked for.
        /// </summary>
        public static Atividade Atividade( AtividadePadrao padrao )
        {
            return new Atividade { Id = 50 + (int)padrao, Descricao = padrao.ToString(), AtividadePadrao = padrao, InformarLotes = true };
        }

        /// <summary>
        /// By default the lot is in situation 1, allows activities, is in production and was
        /// planted on the given date. Passing plantio null leaves the planting date empty.
        /// </summary>
        public static LoteDTO Lote( int id, int situacao = 1, bool situacaoPermiteAtividade = true, bool emProducao = true, string plantio = "2026-01-05" )
        {
            return new LoteDTO
            {
                Id = id, NrLote = "L-" + id, Empresa = 1, IdProduto = 10, IdSituacao = situacao, IdCicloProdutivo = 1, CicloProdutivo = "Mudas de eucalipto",
                SituacaoAtividade = situacaoPermiteAtividade, SituacaoProducao = emProducao, PlantioData = plantio == null ? (DateTime?)null : DateTime.Parse( plantio ),
                Quantidade = 500
            };
        }

        /// <summary>
        /// Builds an entry for today from 08:00 to 09:00 at location EA, with one selected employee
        /// and each given lot selected with 10 moved. Tests then change the fields they need.
        /// </summary>
        public static AtividadeLancamentoViewModel Lancamento( Atividade atividade, params LoteDTO[] lotes )
        {
            var lancamento = new AtividadeLancamentoViewModel
            {
                Id = Guid.NewGuid().ToString(), Atividade = atividade, Empresa = 1, DataInicial = DateTime.Today, HoraInicial = new TimeSpan( 8, 0, 0 ), HoraFinal = new TimeSpan( 9, 0, 0 )
            };
            lancamento.AtividadeLancamentoLocalizacao.IdLocalizacao = "EA";
            lancamento.AtividadeLancamentoFuncionarios.Add( new AtividadeLancamentoFuncionarioViewModel
            {
                Funcionario = new Funcionario { Id = 1, Nome = "Ana Souza" }, IsSelected = true, HoraInicial = new TimeSpan( 8, 0, 0 ), HoraFinal = new TimeSpan( 9, 0, 0 )
            } );
            foreach( var lote in lotes )
                lancamento.AtividadeLancamentoLotes.Add( new AtividadeLancamentoLoteViewModel { Lote = lote, IsSelected = true, QuantidadeMovimento = 10 } );
            return lancamento;
        }

        /// <summary>The messages of the validator that the form's save picks for the entry's activity.</summary>
        public static List<string> Erros( UnityContainer container, AtividadeLancamentoViewModel lancamento )
        {
            // The entry chooses its validator from its activity. The location and entry services
            // let rules that look at stored data, such as repeat plantings and location dates,
            // query the database.
            var resultado = lancamento.GetPersistenceValidator( container.Resolve<ILoteLocalizacaoService>(), container.Resolve<IAtividadeLancamentoService>() ).Validate( lancamento );
            // Checks that the validator's valid flag agrees with an empty message list, so an
            // empty list here also means valid.
            Assert.Equal( resultado.Errors.Count == 0, resultado.IsValid );
            return resultado.Errors;
        }
    }
}
