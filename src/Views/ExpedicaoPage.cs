/*
 * Lists production orders for dispatch, lets the user add more by scanning QR codes, opens an
 * order's products page on tap, and sends every product of every listed order to the server on
 * confirm. Items is the master list, sorted once in the constructor and only ever appended to by
 * scans. Search rebuilds the visible list from Items and the search text, and sets the ListView
 * source directly. Three boolean flags stop the async handlers from running again while an earlier
 * call is still awaiting. Confirming is refused while any product still has a positive balance,
 * and connectivity is tested before anything is sent.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConfigListaExibicao = FENLEVIA.App.Utilities.Helpers.ConfigListaExibicao;

namespace FENLEVIA.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpedicaoPage : ContentPage, ICrash
    {
        private readonly IDeviceActionService _deviceActionService;
        private readonly IFuncionarioService _funcionarioService;
        private readonly IEmpresaService _empresaService;
        private readonly ISyncService _syncService;
        private readonly IAtividadeLancamentoService _atividadeLancamentoService;
        private readonly IAuthService _authService;
        private readonly ISettings _settings;
        private readonly IApiService _apiService;

        /// <summary>
        /// Re-entry guards for the QR toolbar button, list taps and the confirm button: each
        /// handler returns at once while its flag is set, so a fast double tap cannot push two
        /// pages or start two syncs.
        /// </summary>
        private bool _qrcodelClicked;
        private bool _itemTapped;
        private bool _buttonNext_Clicked;


        public ToolbarItem QrCodeNavButton { get; set; }


        private Button ButtonConfirm { get; set; }
        private ListView ListView { get; set; }
        private SearchBar SearchBar { get; set; }


        /// <summary>
        /// Has no setter, so new orders from scans are added in place with AddRange; List does not
        /// notify the UI, which is why Search is called after each addition.
        /// </summary>
        public List<OrdemProducaoDTO> Items { get; }
        public List<OrdemProducaoDTO> FilteredItems { get; set; }


        public ExpedicaoPage(IEnumerable<OrdemProducaoDTO> ordensProducao)
        {
            _authService = Resolver.Resolve<IAuthService>();
            _settings = Resolver.Resolve<ISettings>();
            _funcionarioService = Resolver.Resolve<IFuncionarioService>();
            _empresaService = Resolver.Resolve<IEmpresaService>();
            _deviceActionService = Resolver.Resolve<IDeviceActionService>();
            _syncService = Resolver.Resolve<ISyncService>();
            _atividadeLancamentoService = Resolver.Resolve<IAtividadeLancamentoService>();
            _apiService = Resolver.Resolve<IApiService>();

            InitializeComponent();

            Title = AppResources.TitleExpedicao;

            // Orders are sorted by IdOC and then by Descricao, so two orders with IdOC 5 and
            // descriptions "B" and "A" show "A" first; FilteredItems starts as the same list
            // instance as Items.
            FilteredItems = Items = ordensProducao.OrderBy(i => i.IdOC).ThenBy(i => i.Descricao).ToList();


            SearchBar = new SearchBar
            {
                Placeholder = AppResources.SearchText,
                VerticalOptions = LayoutOptions.Start
            };


            ListView = new ListView { HasUnevenRows = true };
            ListView.ItemTemplate = new DataTemplate(() =>
            {
                var labelDescricao = new Label
                {
                    FontSize = 13,
                    TextColor = Color.FromHex(Constants.Color.Primary)
                };
                labelDescricao.SetBinding(Label.TextProperty, "Descricao");


                var iconExtented = new ExtendedLabel
                {
                    FontSize = 20,
                    FontFamily = "FontAwesome"
                };
                // The icon text and colour come from each order's IconText and IconColor; the
                // tapped page's callback calls CheckIcons on every order when it runs.
                iconExtented.SetBinding(Label.TextProperty, "IconText", BindingMode.OneWay);
                iconExtented.SetBinding(Label.TextColorProperty, "IconColor", BindingMode.OneWay);


                var gridMain = new Grid
                {
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition
                        {
                            Height = new GridLength(1, GridUnitType.Star)
                        }
                    },
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition
                        {
                            Width = GridLength.Auto
                        },
                        new ColumnDefinition
                        {
                            Width = GridLength.Auto
                        }
                    },
                    Margin = new Thickness(10, 5, 0, 5),
                    Padding = new Thickness(0, 5)
                };


                gridMain.Children.Add(new StackLayout
                {
                    Children = { iconExtented },
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0, 0, 5, 0)
                }, 0, 0);


                gridMain.Children.Add(new StackLayout
                {
                    Children = { labelDescricao },
                    VerticalOptions = LayoutOptions.CenterAndExpand
                }, 1, 0);




                return new ExtendedViewCell
                {
                    View = gridMain
                };
            });
            // Removing before adding keeps exactly one subscription even if this code runs twice.
            ListView.ItemTapped -= ListView_ItemTapped;
            ListView.ItemTapped += ListView_ItemTapped;
            // The "Items" path resolves against BindingContext, which is set to the page itself on
            // the next line; once Search runs, ItemsSource is replaced by a plain list and this
            // binding no longer drives the view.
            ListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Items", BindingMode.OneWay);

            BindingContext = this;

            ButtonConfirm = new ExtendedButton
            {
                Text = FontAwesome.Check,
                FontFamily = "FontAwesome",
                FontSize = 30
            };


            var searchGrid = new SearchGrid(SearchBar);


            Content = new StackLayout
            {
                Children =
                {
                    searchGrid,
                    ListView,
                    new BottomNavigation(ButtonConfirm)
                },
                BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor)
            };
            // The same remove-then-add pair is repeated in OnAppearing, so the handler stays
            // attached once no matter how often the page reappears.
            ButtonConfirm.Clicked -= ButtonConfirm_Clicked;
            ButtonConfirm.Clicked += ButtonConfirm_Clicked;


            QrCodeNavButton = new ToolbarItem
            {
                Icon = "ic_qrcode_white_36dp.png",
                Order = ToolbarItemOrder.Primary
            };
            QrCodeNavButton.Clicked += QrCodeNavButton_Clicked;
            ToolbarItems.Add(QrCodeNavButton);
        }


        private async void QrCodeNavButton_Clicked(object sender, EventArgs e)
        {
            // The flag is cleared after the await even when scanning throws, because the exception
            // is caught and logged first.
            if (_qrcodelClicked)
                return;

            _qrcodelClicked = true;

            try
            {
                await QrCode.CallScanPage(CallScanPage);
            }
            catch (Exception ex)
            {
                LogCrash(ex, $"{nameof(ExpedicaoPage)}/{nameof(ScanPage)}");
            }

            _qrcodelClicked = false;
        }

        private async Task CallScanPage()
        {
            try
            {
                // The scanner reports the read text through this callback; the modal is popped on
                // the main thread before the result is handled, so alerts and any new scan page
                // open over this page.
                var scanPage = new ScanPage(qrcode =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PopModalAsync();

                        if (!string.IsNullOrWhiteSpace(qrcode))
                        {
                            try
                            {
                                var data = await QrCode.GetObject(qrcode);

                                // Only codes that decode to a production order change the list;
                                // any other decoded type is ignored, though continuous reading
                                // still restarts.
                                if (data.Item1 == QrCodeTypes.OrdemProducaoDTO)
                                {
                                    var ops = (OrdemProducaoDTO)data.Item2;

                                    var ordensProducao = new List<OrdemProducaoDTO>
                                    {
                                        ops
                                    };

                                    // An order whose IdOC is already listed is skipped, so
                                    // scanning the same code twice adds nothing.
                                    if (Items.All(i => i.IdOC != ops.IdOC))
                                    {
                                        // The scanned order is loaded through PageHelper and the
                                        // returned orders are appended, then Search refreshes the
                                        // visible list with the current filter text.
                                        var result = await PageHelper.LoadOrdemProducao(ordensProducao);

                                        Items.AddRange(result);
                                        Search();
                                    }
                                }


                                // In continuous-reading mode the scanner is reopened after the
                                // configured delay by calling this method again, so scanning
                                // continues until the user leaves the scanner.
                                if (Settings.QrCodeLeituraInfinita)
                                {
                                    await Task.Delay(Settings.QrCodeLeituraInfinitaDelay);
                                    await CallScanPage();
                                }
                            }
                            catch (Exception ex)
                            {
                                LogCrash(ex, MethodBase.GetCurrentMethod().Name);
                                await DisplayAlert(AppResources.TitleQRCode, ex.Message, AppResources.Ok);
                            }
                        }
                        else
                        {
                            // An empty or whitespace-only read is reported as an unrecognised QR
                            // code.
                            await DisplayAlert(AppResources.TitleQRCode, AppResources.QRCodeNaoReconhecido, AppResources.Ok);
                        }
                    });
                }, Settings.QrCodeLeituraInfinita);


                await Navigation.PushModalAsync(scanPage);
            }
            catch (Exception e)
            {
                LogCrash(e, $"{nameof(ExpedicaoPage)}/{nameof(ScanPage)}");
            }
        }

        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                if (_itemTapped)
                    return;

                _itemTapped = true;

                var itemTapped = e.Item;

                if (itemTapped == null) return;

                // The order passed on is the ListView's SelectedItem; the callback refreshes the
                // icons of every order in Items, not just the tapped one.
                await App.NavigatePushAsync(new ExpedicaoProdutosPage((OrdemProducaoDTO)((ListView)sender).SelectedItem, s =>
                {
                    foreach (var ordemProducaoDto in Items)
                        ordemProducaoDto.CheckIcons();

                    return;
                }));

                ((ListView)sender).SelectedItem = null;

                _itemTapped = false;
            }
            catch (Exception ex)
            {
                // The guard is also cleared on failure so taps are not blocked for the rest of the
                // page's life.
                _itemTapped = false;
                LogCrash(ex, nameof(ListView_ItemTapped));
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed here rather than in the constructor, with the same remove-then-add
            // pattern to avoid duplicate handlers.
            SearchBar.TextChanged -= SearchBar_TextChanged;
            SearchBar.TextChanged += SearchBar_TextChanged;
            ButtonConfirm.Clicked -= ButtonConfirm_Clicked;
            ButtonConfirm.Clicked += ButtonConfirm_Clicked;
        }

        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The search is queued on EventQueue tagged as an OrdemProducao event instead of
            // running on every keystroke, and Search itself is marshalled to the main thread
            // because it touches the ListView.
            EventQueue.Enqueue(new ExtendedEvent(
                () =>
                {
                    Device.BeginInvokeOnMainThread(Search);
                }, TipoExtendedEvent.OrdemProducao));
        }

        private void Search()
        {
            try
            {
                // Filtering always starts from the full Items list, so clearing the text brings
                // back every order, including ones added by scans.
                var list = ConfigListaExibicao.FilterBase(Items, SearchBar.Text).ToList();
                FilteredItems = list;
                ListView.ItemsSource = list;
            }
            catch (Exception ex)
            {
                LogCrash(ex, MethodBase.GetCurrentMethod().Name);
            }
        }


        private async void ButtonConfirm_Clicked(object sender, EventArgs e)
        {
            if (_buttonNext_Clicked)
                return;

            _buttonNext_Clicked = true;

            // SyncExpedicao catches and logs its own exceptions, so the guard flag is reset after
            // it.
            await SyncExpedicao();

            _buttonNext_Clicked = false;
        }

        public async Task SyncExpedicao()
        {
            try
            {

                // If any product of any listed order still has a positive
                // PropQuantidadeSaldoAtual, for example one product with balance 2 among many at
                // 0, only a partial-dispatch toast is shown and nothing is sent.
                if (Items.Any(i => i.Produtos.Any(j => j.PropQuantidadeSaldoAtual > 0)))
                {
                    _deviceActionService.Toast(AppResources.MensagemExpedicaoParcialAindaPossuiSaldo);
                    return;
                }

                // Products of all orders are flattened into one list so they go to the server in a
                // single call.
                var produtos = new List<OrdemProducaoProdutoDTO>();

                foreach (var ordemProducaoDto in Items)
                {
                    produtos.AddRange(ordemProducaoDto.Produtos);
                }

                await _deviceActionService.ShowLoadingAsync(AppResources.TestConnectivity);


                // The loading indicator is hidden before the no-connection toast, since this path
                // returns without reaching the later hide call.
                if (!await _syncService.TestServerConnectivity())
                {
                    await _deviceActionService.HideLoadingAsync();
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        _deviceActionService.Toast(AppResources.SemConexao);
                    });
                    return;
                }


                await _deviceActionService.ShowLoadingAsync(AppResources.SyncExpedicao);

                var validation = await _syncService.SyncSendOrdemProducao(produtos);

                await _deviceActionService.HideLoadingAsync();


                // On failure only the first validation error is shown; on success the completion
                // message is shown.
                var msg = validation.IsValid ? AppResources.ExpedicaoConcluida : validation.Errors.FirstOrDefault();

                _deviceActionService.Toast(msg);
            }
            catch (Exception ex)
            {
                LogCrash(ex, nameof(SyncExpedicao));
            }
        }

        public void LogCrash(Exception e, string subCategory)
        {
            // The page's type name is the crash category and the caller's label is the
            // subcategory.
            Crash.Log(e, GetType().Name, subCategory);
        }
    }
}
