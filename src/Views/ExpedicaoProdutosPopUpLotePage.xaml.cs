/*
 * Shows a popup where the user enters how much of one lot to move. The amount is in base units and
 * also in containers when the lot's ProdutoProgramavel is set. The constructor first reduces the
 * lot's balances by what already-selected lots with the same Id hold, then builds the layout in
 * code and binds both entries to that lot. Focus handlers arm a page flag and the shared
 * AtividadeLancamento.AuxLoteCalculateMovimento flag; the unfocus handlers then clamp the typed
 * value and pass it to LoteHelper. Confirming or tapping the background raises
 * OnCloseWhenBackgroundClicked, which tells callers the popup is finishing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEVIA.App.Controls;

namespace FENLEVIA.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpedicaoProdutosPopUpLotePage : PopupPage, ICrash
    {
        #region Fields
        private readonly IDeviceActionService _deviceActionService;
        /// <summary>
        /// Armed by either focus handler and held false while LoteHelper recalculates, so an
        /// unfocus that fires during that call returns at once. It starts false, so an unfocus with
        /// no prior focus does nothing.
        /// </summary>
        private bool _calculateMovimento;
        private IProdutoService _produtoService;
        /// <summary>
        /// Kept as a field because OnAppearing gives it focus.
        /// </summary>
        private ExtendedEntry _entryMovimento;
        /// <summary>
        /// Blocks a second confirm tap while the popup removal is still being awaited.
        /// </summary>
        private bool _confirmClicked;
        private bool _onbackClicked;

        #endregion

        #region Properties

        public ExtendedButton ButtonConfirm { get; set; }

        #endregion

        #region events

        /// <summary>
        /// Raised both by the confirm button and by a background tap; on confirm it fires before
        /// the popup is removed.
        /// </summary>
        public event EventHandler OnCloseWhenBackgroundClicked;

        #endregion

        #region Properties

        public IEnumerable<LoteDTO> LotesSelecionados { get; set; }
        public IEnumerable<OrdemProducaoProdutoDTO> Produtos { get; set; }
        public LoteDTO Lote { get; set; }

        #endregion

        #region Constructors

        public ExpedicaoProdutosPopUpLotePage(IEnumerable<OrdemProducaoProdutoDTO> produtos, IEnumerable<LoteDTO> lotesSelecionados, LoteDTO lote)
        {
            _deviceActionService = Resolver.Resolve<IDeviceActionService>();
            _produtoService = Resolver.Resolve<IProdutoService>();
            Produtos = produtos;
            LotesSelecionados = lotesSelecionados;
            // Must follow the LotesSelecionados assignment, since LoadQuantidadeMovimento reads
            // it; the lot passed in is changed in place.
            Lote = LoadQuantidadeMovimento(lote);

            InitializeComponent();

            CloseWhenBackgroundIsClicked = false;

            //Animations
            Animation = new ScaleAnimation
            {
                PositionIn = MoveAnimationOptions.Center,
                PositionOut = MoveAnimationOptions.Center,
                ScaleIn = 1.2,
                ScaleOut = 0.8,
                DurationIn = 100,
                DurationOut = 100,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = true
            };

            var stackPrincipal = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(20, 20, 20, 20),
                BackgroundColor = Color.White
            };

            var gridPrincipal = new Grid()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(5)
            };
            gridPrincipal.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // A second star row is added only for lots with ProdutoProgramavel, matching the extra
            // container row added below.
            if (lote.ProdutoProgramavel)
                gridPrincipal.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            gridPrincipal.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridPrincipal.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var labelQuantidadeExpedidaGrid = new Label { FontSize = 16, Text = AppResources.Quantidade, TextColor = Color.FromHex(Constants.Color.Black) };
            var labelQuantidadeRecExpedidaGrid = new Label { FontSize = 16, Text = AppResources.QuantidadeRecipiente, TextColor = Color.FromHex(Constants.Color.Black) };
            var labelQuantidadeExpedidaView = new Label { FontSize = 16, Text = Utilities.String.FormatNumber(lote.QuantidadeSaldo), TextColor = Color.FromHex(Constants.Color.Gray) };
            var labelQuantidadeRecExpedidaView = new Label { FontSize = 16, Text = Utilities.String.FormatNumber(lote.QuantidadeRecipienteSaldo), TextColor = Color.FromHex(Constants.Color.Gray) };
            var labelMovimento = new Label() { FontSize = 22, Text = AppResources.ExpedicaoQuantidade, TextColor = Color.FromHex(Constants.Color.Black) };
            // Both entries use Lote as binding context, so the string paths below resolve against
            // LoteDTO properties and typed text flows back into the lot.
            _entryMovimento = new ExtendedEntry() { FontSize = 22, Keyboard = Keyboard.Numeric, Placeholder = "0", TextColor = Color.FromHex(Constants.Color.Black), BindingContext = Lote} ;
            var _entryMovimentoRecipiente = new ExtendedEntry() { FontSize = 22, Keyboard = Keyboard.Numeric, Placeholder = "0", TextColor = Color.FromHex(Constants.Color.Black), BindingContext = Lote, IsEnabled = lote.ProdutoProgramavel, IsVisible = lote.ProdutoProgramavel };
            var lbMovimentoRecipiente = new Label() { FontSize = 22, Text = AppResources.ExpedicaoQuantidadeRec, TextColor = Color.FromHex(Constants.Color.Black), IsEnabled = lote.ProdutoProgramavel, IsVisible = lote.ProdutoProgramavel};

            _entryMovimento.SetBinding(Entry.TextProperty, "QuantidadeMovimentoView");
            _entryMovimento.Focused -= Movimento_Focused;
            _entryMovimento.Focused += Movimento_Focused;
            _entryMovimento.Unfocused -= EntryMovimento_Unfocused;
            _entryMovimento.Unfocused += EntryMovimento_Unfocused;

            _entryMovimentoRecipiente.SetBinding(Entry.TextProperty, "QuantidadeMovimentoRecipienteView");
            // Enabled and visible state also follow ProdutoProgramavel through bindings, on top of
            // the initial values set above.
            _entryMovimentoRecipiente.SetBinding(VisualElement.IsEnabledProperty, "ProdutoProgramavel");
            _entryMovimentoRecipiente.SetBinding(Entry.TextColorProperty, "QuantidadeMovimentoLabelColor");
            _entryMovimentoRecipiente.SetBinding(VisualElement.IsVisibleProperty, "ProdutoProgramavel");
            _entryMovimentoRecipiente.Focused -= MovimentoRecipiente_Focused;
            _entryMovimentoRecipiente.Focused += MovimentoRecipiente_Focused;
            _entryMovimentoRecipiente.Unfocused -= EntryMovimentoRecipiente_Unfocused;
            _entryMovimentoRecipiente.Unfocused += EntryMovimentoRecipiente_Unfocused;
                
            // The counter is pre-incremented, so the quantity row goes at row 1 and the container
            // row, when present, at row 2.
            var i = 0;
            gridPrincipal.Children.Add(labelMovimento, 0, ++i);
            gridPrincipal.Children.Add(_entryMovimento, 1, i);
            
            if (lote.ProdutoProgramavel)
            {
                gridPrincipal.Children.Add(lbMovimentoRecipiente, 0, ++i);
                gridPrincipal.Children.Add(_entryMovimentoRecipiente, 1, i);
            }

            //botao
            ButtonConfirm = new ExtendedButton { Text = FontAwesome.Check, FontFamily = Constants.FontAwesome, FontSize = 30, };
            ButtonConfirm.Clicked -= ButtonConfirm_Clicked;
            ButtonConfirm.Clicked += ButtonConfirm_Clicked;

            stackPrincipal.Children.Add(gridPrincipal);

            var mainGrid = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20, 20, 20, 20),
                BackgroundColor = Color.White,
                Children =
                {
                    stackPrincipal,
                    new BottomNavigation(ButtonConfirm)
                }
            };

            Content = mainGrid;
        }

        /// <summary>
        /// Subtracts what the same lot already carries in LotesSelecionados from its remaining
        /// balances. Example: QuantidadeSaldo 100 with two selected entries of the same Id moving
        /// 30 and 20 leaves 50. With no matching entry the lot comes back untouched. The same
        /// object is mutated and returned.
        /// </summary>
        private LoteDTO LoadQuantidadeMovimento(LoteDTO lote)
        {
            var hasOc = LotesSelecionados.Any(i => i.Id == lote.Id);

            if (hasOc)
            {
                var currentQuantidade = LotesSelecionados.Where(i => i.Id == lote.Id).Sum(i => i.QuantidadeMovimento);
                var currentQuantidadeRecipiente = LotesSelecionados.Where(i => i.Id == lote.Id).Sum(i => i.QuantidadeMovimentoRecipiente);
                lote.QuantidadeSaldo -= currentQuantidade;
                lote.QuantidadeRecipienteSaldo -= currentQuantidadeRecipiente;
            }

            return lote;
        }

        /// <summary>
        /// Raises the event first, then removes the popup; the flag is cleared after removal or
        /// after a logged failure so the button works again.
        /// </summary>
        private async void ButtonConfirm_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_confirmClicked) return;

                _confirmClicked = true;

                OnCloseWhenBackgroundClicked?.Invoke(this, new EventArgs());

                await Navigation.RemovePopupPageAsync(this);
                _confirmClicked = false;
            }
            catch (Exception ex)
            {
                _confirmClicked = false;
                LogCrash(ex, "ButtonConfirm_Clicked");
            }
        }

        /// <summary>
        /// Background taps only notify subscribers here; whether the popup then closes is left to
        /// the base method, and the constructor set CloseWhenBackgroundIsClicked to false. The flag
        /// skips the event while a notification is still running.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            try
            {
                if (_onbackClicked) return base.OnBackgroundClicked();

                _onbackClicked = true;
                OnCloseWhenBackgroundClicked?.Invoke(this, new EventArgs());
                _onbackClicked = false;
            }
            catch (Exception ex)
            {
                _onbackClicked = false;
                LogCrash(ex, "OnBackgroundClicked");
            }
            return base.OnBackgroundClicked();
        }

        /// <summary>
        /// Total current balance across all products; an empty sequence gives 0.
        /// </summary>
        private decimal OrdemProducaoProdutoQuantidadeSaldoAtual()
        {
            return Produtos.Sum(i => i.PropQuantidadeSaldoAtual);
        }

        private async void EntryMovimento_Unfocused(object sender, FocusEventArgs e)
        {
            // Runs only after a focus handler has armed both flags.
            if (!AtividadeLancamento.AuxLoteCalculateMovimento || !_calculateMovimento) return;

            var entry = (Entry)sender;

            if (entry?.BindingContext == null) return;

            entry.SetValue(Entry.TextProperty, entry.Text);

            // Unparsable text leaves 0, which skips the whole block, so nothing is recalculated.
            decimal.TryParse(entry.Text, out decimal currentQuantidade);

            // The value is clamped first to the lot balance, then to the products' total balance.
            // Example: balance 50, products total 40, typed 80 becomes 50 and then 40. With no
            // products the total is 0, so any positive value is cut to 0 before reaching
            // LoteHelper when the balance is not negative.
            if (currentQuantidade > 0)
            {
                if (currentQuantidade > Lote.QuantidadeSaldo)
                {
                    entry.SetValue(Entry.TextProperty, Utilities.String.FormatNumber(Lote.QuantidadeSaldo));
                    currentQuantidade = Lote.QuantidadeSaldo;
                }

                var currentSumQuantidade = OrdemProducaoProdutoQuantidadeSaldoAtual();

                if (currentQuantidade > currentSumQuantidade && Lote.QuantidadeSaldo >= currentSumQuantidade)
                {
                    entry.SetValue(Entry.TextProperty, Utilities.String.FormatNumber(currentSumQuantidade));
                    currentQuantidade = currentSumQuantidade;
                }

                // Disarms the unfocus handlers while the helper updates the bound lot.
                _calculateMovimento = false;

                LoteHelper.CalculateMovimento((LoteDTO)entry.BindingContext, currentQuantidade);

                _calculateMovimento = true;
            }
        }

        /// <summary>
        /// Mirrors the quantity handler for the container entry, but clamps only to the lot's
        /// container balance, not to the products' total.
        /// </summary>
        private async void EntryMovimentoRecipiente_Unfocused(object sender, FocusEventArgs e)
        {
            if (!AtividadeLancamento.AuxLoteCalculateMovimento || !_calculateMovimento) return;

            var entry = (Entry)sender;

            if (entry?.BindingContext == null) return;

            entry.SetValue(Entry.TextProperty, entry.Text);

            decimal.TryParse(entry.Text, out decimal currentQuantidade);

            if (currentQuantidade > 0)
            {
                if (currentQuantidade > Lote.QuantidadeRecipienteSaldo)
                {
                    entry.SetValue(Entry.TextProperty, Utilities.String.FormatNumber(Lote.QuantidadeRecipienteSaldo));
                    currentQuantidade = Lote.QuantidadeRecipienteSaldo;
                }

                _calculateMovimento = false;

                LoteHelper.CalculateMovimentoRecipiente((LoteDTO)entry.BindingContext, currentQuantidade);

                _calculateMovimento = true;
            }
        }

        /// <summary>
        /// Arms recalculation for the next unfocus and blanks an empty or "0" text so the user
        /// types into an empty field while the placeholder still shows 0.
        /// </summary>
        private void MovimentoRecipiente_Focused(object sender, FocusEventArgs e)
        {
            AtividadeLancamento.AuxLoteCalculateMovimento = true;
            _calculateMovimento = true;

            if(sender == null)
                return;

            var entry = (Entry)sender;

            var text = entry.Text;

            if (string.IsNullOrEmpty(text) || text == "0")
                ((Entry)sender).Text = "";
        }

        /// <summary>
        /// Same arming as the container handler; the text is read through the bindable property
        /// before a "0" or empty value is blanked.
        /// </summary>
        private void Movimento_Focused(object sender, FocusEventArgs e)
        {
            AtividadeLancamento.AuxLoteCalculateMovimento = true;
            _calculateMovimento = true;

            if (sender == null)
                return;

            var entry = (Entry)sender;
            var text = entry.GetValue(Entry.TextProperty).ToString();

            if (string.IsNullOrEmpty(text) || text == "0")
                entry.SetValue(Entry.TextProperty, string.Empty);
        }

        /// <summary>
        /// Claims the hardware back press by returning true and removes the popup without awaiting
        /// it; unlike confirm, no event is raised.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Navigation.RemovePopupPageAsync(this);

            return true;
        }

        /// <summary>
        /// Logs under this page's type name, with the handler name as subcategory.
        /// </summary>
        public void LogCrash(Exception e, string subCategory)
        {
            Crash.Log(e, GetType().Name, subCategory);
        }

        #endregion

        protected override async void OnAppearing()
        {
            base.OnAppearing();
			
			// Focus comes before the balance check, so the quantity entry is armed even when the
			// popup is about to close.
			_entryMovimento.Focus();

            // The balance here has already been reduced by LoadQuantidadeMovimento. A lot whose
            // selections cover all of it, such as 50 available and 50 selected, closes the popup
            // and shows a toast.
            if (Lote.QuantidadeSaldo <= 0)
            {
                await Navigation.RemovePopupPageAsync(this);
                _deviceActionService.Toast(AppResources.LoteSelecionadoSemSaldo, false);
            }
        }
    }
}
