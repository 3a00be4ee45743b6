/*
 * Drives Xamarin.Forms pages from tests the way a user would, with no screen. Elementos walks a
 * page's tree depth-first, adding what logical children leave out: the cells of table views, the
 * view inside a view cell and the templated rows of list views. ComTexto, Mostra, Tocar and
 * Escrever all search that walk by the text each element shows, as Texto reads it. Tocar picks how
 * a tap is delivered by the element's kind, and Esperar polls a condition until it holds or the
 * time runs out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FENLEVIA.App.Plugins;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FENLEVIA.App.Tests.Apoio
{
    /// <summary>
    /// What a user does on the screen: find what shows a text, tap it, type into an entry.
    /// </summary>
    public static class Ui
    {
        public static Page Visivel => FormsPlatform.VisiblePage;

        /// <summary>Every element of the page, the cells of its tables and lists included.</summary>
        public static IEnumerable<Element> Elementos( Element raiz )
        {
            // An explicit stack; children are pushed in reverse so they pop in their own order,
            // giving pre-order: a page whose layout holds A then B yields page, layout, A and A's
            // children, then B.
            var pendentes = new Stack<Element>();
            pendentes.Push( raiz );
            while( pendentes.Count > 0 )
            {
                var elemento = pendentes.Pop();
                yield return elemento;

                IEnumerable<Element> filhos = ( (IElementController)elemento ).LogicalChildren;
                switch( elemento )
                {
                    case TableView tabela:
                        // Table sections are not logical children, so the cells of every section
                        // are added here.
                        filhos = filhos.Concat( tabela.Root.SelectMany( s => s ) );
                        break;
                    // A ViewCell with no View matches no case and adds nothing.
                    case ViewCell celula when celula.View != null:
                        filhos = filhos.Append( celula.View );
                        break;
                    case ListView lista:
                        // Enumerating a list's rows also raises Appearing on each of them, every
                        // time the walk passes.
                        filhos = filhos.Concat( Linhas( lista ) );
                        break;
                }

                foreach( var filho in filhos.Reverse() )
                    pendentes.Push( filho );
            }
        }

        /// <summary>The elements of the visible page (or of the given one) that show this text.</summary>
        public static IEnumerable<Element> ComTexto( string texto, Element raiz = null )
        {
            return Elementos( raiz ?? Visivel ).Where( e => Texto( e ) == texto );
        }

        public static bool Mostra( string texto, Element raiz = null ) => ComTexto( texto, raiz ).Any();

        /// <summary>Taps what shows this text: a button, a cell, a list row, a toolbar item or a tappable view.</summary>
        public static void Tocar( string texto, Page pagina = null )
        {
            pagina = pagina ?? Visivel;
            // Toolbar items sit outside the page's element tree, so they are checked first and
            // activated directly.
            var item = pagina.ToolbarItems.FirstOrDefault( t => t.Text == texto );
            if( item != null )
            {
                ( (IMenuItemController)item ).Activate();
                return;
            }

            // On a miss, the exception lists every non-empty text of the page, so a failing test
            // shows what was there.
            var elemento = ComTexto( texto, pagina ).FirstOrDefault()
                           ?? throw new InvalidOperationException( $"'{texto}' não está em {pagina.GetType().Name}: {string.Join( " | ", Elementos( pagina ).Select( Texto ).Where( t => !string.IsNullOrEmpty( t ) ) )}" );
            Tocar( elemento );
        }

        public static void Tocar( Element elemento )
        {
            switch( elemento )
            {
                case Button botao:
                    botao.SendClicked();
                    return;
                case Cell celula:
                    TocarCelula( celula );
                    return;
            }

            // Any other element, such as a label, climbs its parents; the first view with a tap
            // recognizer or the first cell wins, so a label inside a tappable frame taps the
            // frame.
            for( var atual = elemento; atual != null; atual = atual.Parent )
            {
                if( atual is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer toque )
                {
                    toque.SendTapped( view );
                    return;
                }

                if( atual is Cell celula )
                {
                    TocarCelula( celula );
                    return;
                }
            }

            throw new InvalidOperationException( $"nada a tocar em {elemento}" );
        }

        /// <summary>Types into the entry or editor that shows this placeholder.</summary>
        public static void Escrever( string placeholder, string texto, Page pagina = null )
        {
            // First throws when no entry or editor has this placeholder; setting Text goes through
            // the bindable property, so bindings see the value.
            var entrada = Elementos( pagina ?? Visivel ).First( e => e is InputView i && i.Placeholder == placeholder );
            ( (InputView)entrada ).Text = texto;
        }

        /// <summary>Opens an item of the side menu.</summary>
        public static Task Menu( string texto )
        {
            // Menu items are looked up on the side menu's page, not on the visible one.
            Tocar( texto, App.MenuPage );
            return Task.Delay( 10 );
        }

        public static async Task Esperar( Func<bool> condicao, int milissegundos = 15000 )
        {
            var relogio = Stopwatch.StartNew();
            // The condition is tested every 20 ms; once the time passes, the exception names the
            // visible page and the last five alerts.
            while( !condicao() )
            {
                if( relogio.ElapsedMilliseconds > milissegundos )
                    throw new TimeoutException( $"a condição não se cumpriu; tela: {Visivel?.GetType().Name}; saída: {string.Join( " | ", FormsPlatformSaida() )}" );
                await Task.Delay( 20 );
            }
        }

        private static IEnumerable<string> FormsPlatformSaida() => FormsPlatform.Alerts.TakeLast( 5 );

        public static string Texto( Element elemento )
        {
            switch( elemento )
            {
                case Label label:
                    // A label with only formatted text falls back to that text's string form.
                    return label.Text ?? label.FormattedText?.ToString();
                case Button botao:
                    return botao.Text;
                case TextCell celula:
                    return celula.Text;
                case EntryCell celula:
                    return celula.Label;
                case InputView entrada:
                    return entrada.Placeholder;
                default:
                    return null;
            }
        }

        private static IEnumerable<Element> Linhas( ListView lista )
        {
            var itens = ( (ITemplatedItemsView<Cell>)lista ).TemplatedItems;
            for( var i = 0; i < itens.Count; i++ )
            {
                // A row on the screen has appeared, as the platform's list raises it.
                itens[ i ].SendAppearing();
                yield return itens[ i ];
            }
        }

        private static void TocarCelula( Cell celula )
        {
            if( celula.Parent is ListView lista )
            {
                var itens = ( (ITemplatedItemsView<Cell>)lista ).TemplatedItems;
                // A list row is tapped through its list with the item's global index, so the
                // list's own tap handling runs.
                lista.NotifyRowTapped( itens.GetGlobalIndexOfItem( celula.BindingContext ), celula );
                return;
            }

            // A cell outside a list, as in a table, gets its non-public OnTapped invoked through
            // reflection.
            typeof( Cell ).GetMethod( "OnTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public ).Invoke( celula, null );
        }
    }
}
