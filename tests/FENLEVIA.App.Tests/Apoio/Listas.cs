using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Utilities;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace FENLEVIA.App.Tests.Apoio
{
    /// <summary>
    /// What the list tests need beside the pages: entries saved as the form saves them, plans as
    /// the server sends them, the rows of a list and the app's database.
    /// </summary>
    public static class Listas
    {
        /// <summary>
        /// Saves a finished entry as the form does when ✓ is tapped: the view model, filled as the
        /// user fills it (worker 1, the lot, the activity's input, its target), mapped to the DTO
        /// and handed to the service. Returns its id.
        /// </summary>
        public static async Task<string> Lancar( int idAtividade, int idLote, string observacao, bool lancamentoPlanejamento = false )
        {
            var atividade = await Resolver.Resolve<IAtividadeService>().GetByIdAsync( idAtividade );
            var lote = await Resolver.Resolve<ILoteService>().GetFullByIdAsync( idLote );
            var funcionario = await Resolver.Resolve<IFuncionarioService>().GetByIdAsync( 1 );
            var lancamento = new AtividadeLancamentoViewModel
            {
                Id = Guid.NewGuid().ToString(),
                Atividade = atividade,
                Empresa = 1,
                HoraInicial = new TimeSpan( 7, 0, 0 ),
                HoraFinal = new TimeSpan( 8, 0, 0 ),
                Observacao = observacao,
                LancamentoPlanejamento = lancamentoPlanejamento,
                IdAlvo = atividade.InformarAlvo ? 1 : (int?)null,
            };
            lancamento.AtividadeLancamentoFuncionarios.Add( new AtividadeLancamentoFuncionarioViewModel { IdFuncionario = funcionario.Id, Funcionario = funcionario, NomeFuncionario = funcionario.Nome, IsSelected = true, HoraInicial = lancamento.HoraInicial, HoraFinal = lancamento.HoraFinal } );
            lancamento.AtividadeLancamentoLotes.Add( new AtividadeLancamentoLoteViewModel { IdLote = idLote, Lote = lote, IsSelected = true, QuantidadeMovimento = lote.Quantidade } );
            if( atividade.IdInsumo.HasValue )
            {
                var insumo = await Resolver.Resolve<IProdutoService>().GetByIdAsync( atividade.IdInsumo.Value );
                lancamento.AtividadeLancamentoProdutos.Add( new AtividadeLancamentoProdutoViewModel { IdProduto = insumo.Id, Produto = insumo, Quantidade = 5, IsSelected = true } );
            }

            await Resolver.Resolve<IAtividadeLancamentoService>().SaveAtividadeLancamento( Mapper.Map<AtividadeLancamentoViewModel, AtividadeLancamentoDTO>( lancamento ) );
            return lancamento.Id;
        }

        /// <summary>A plan row as the server sends it; with details, its AtividadeDetalhe JSON.</summary>
        public static object Plano( int id, DateTime data, int idAtividade, int idLote, int[] funcionarios = null, int[] mefs = null, decimal? quantidadeInsumo = null, string observacao = null )
        {
            if( funcionarios == null )
                return new { Id = id, Data = data, IdAtividade = idAtividade, IdLote = idLote };

            var detalhe = new
            {
                IdAtividade = idAtividade,
                DataInicial = data,
                HoraInicial = "07:00:00",
                HoraFinal = "10:00:00",
                Observacao = observacao,
                Funcionarios = funcionarios.Select( f => new { IdFuncionario = f } ),
                MEFs = ( mefs ?? new int[ 0 ] ).Select( m => new { IdMef = m } ),
                Lotes = new[] { new { IdLote = idLote } },
                Produtos = quantidadeInsumo.HasValue ? new object[] { new { IdProduto = 20, Quantidade = quantidadeInsumo, QuantidadeOriginal = quantidadeInsumo } } : new object[ 0 ],
                QrCodes = new object[ 0 ],
            };
            return new { Id = id, Data = data, IdAtividade = idAtividade, IdLote = idLote, IdAtividadeDetalhe = 500 + id, AtividadeDetalhe = JsonConvert.SerializeObject( detalhe ) };
        }

        /// <summary>The texts of the rows that the list of the visible page shows.</summary>
        public static List<string> Linhas( Page pagina = null )
        {
            var lista = Ui.Elementos( pagina ?? Ui.Visivel ).OfType<ListView>().Single();
            return Ui.Elementos( lista ).OfType<Cell>().Select( c => Ui.Elementos( c ).OfType<Label>().Last().Text ).ToList();
        }

        /// <summary>Taps the row of the visible list whose text contains this.</summary>
        public static void TocarLinha( string texto )
        {
            var lista = Ui.Elementos( Ui.Visivel ).OfType<ListView>().Single();
            Ui.Tocar( Ui.Elementos( lista ).OfType<Cell>().First( c => Ui.Elementos( c ).OfType<Label>().Last().Text?.Contains( texto ) == true ) );
        }

        /// <summary>Types into the search bar of the visible list and waits for its rows.</summary>
        public static async Task Pesquisar( string texto, Func<List<string>, bool> resultado )
        {
            Ui.Escrever( Resources.AppResources.SearchText, texto );
            await Ui.Esperar( () => resultado( Linhas() ) );
        }

        /// <summary>The entries stored on the device.</summary>
        public static List<AtividadeLancamento> Lancamentos( Aplicativo app )
        {
            using( var banco = new SQLiteConnection( Path.Combine( app.Pasta, "fenlevia.db3" ) ) )
                return banco.Query<AtividadeLancamento>( "SELECT * FROM atividade_lancamentos" );
        }

        /// <summary>The number of rows of a table, e.g. "images" or "historicos_lotes WHERE IdLote = ?".</summary>
        public static int Contar( Aplicativo app, string tabela, params object[] valores )
        {
            using( var banco = new SQLiteConnection( Path.Combine( app.Pasta, "fenlevia.db3" ) ) )
                return banco.ExecuteScalar<int>( "SELECT COUNT(*) FROM " + tabela, valores );
        }
    }
}
