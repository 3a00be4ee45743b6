/*
 * Shows the products of one production order for shipment and lets the user attach stock lots to
 * them by scanning QR codes. The constructor builds the whole UI in code, binds the list to Items,
 * and wires the toolbar scan button, row taps and the confirm button. A scan, made for the whole
 * order or for a tapped row, goes through CallScanPage, which reads the lot. MovimentoLote then
 * checks the lot's situation, status and product and opens a quantity popup; when that popup is
 * dismissed with a positive quantity, DistributeLotesToProdutos splits the lot across rows that
 * still have a balance. Confirming requires every row's balance to be covered, pops the page and
 * hands it to the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AutoMapper;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using Plugin.Settings.Abstractions;
using Refractored.FabControl;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConfigListaExibicao = FENLEVIA.App.Utilities.Helpers.ConfigListaExibicao;

namespace FENLEVIA.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpedicaoProdutosPage : ContentPage, ICrash
    {
        /// <summary>
        /// Caller's callback, invoked with this page after a successful confirm so the caller can
        /// read the rows and the lots attached to them; it may be null.
        /// </summary>
        private readonly Action<object> _onConfirm;

        public ToolbarItem QrCodeNavButton { get; set; }

        private ListView ListView { get; set; }
        private SearchBar SearchBar { get; set; }

        FloatingActionButtonView FloatingActionButton;
        ExtendedButton ButtonConfirm;

        private readonly IDeviceActionService _deviceActionService;
        private readonly IFuncionarioService _funcionarioService;
        private readonly IEmpresaService _empresaService;
        private readonly ISyncService _syncService;
        private readonly IAtividadeLancamentoService _atividadeLancamentoService;
        private readonly IAuthService _authService;
        private readonly ISettings _settings;
        private readonly IApiService _apiService;
        private readonly IOrdemProducaoService _ordemProducaoService;
        private readonly IProdutoComercialService _produtoComercialService;
        private readonly IPermissaoService _permissaoService;

        /// <summary>
        /// Set while the toolbar scan is running, so a second tap on the QR button is ignored until
        /// the first scan flow returns.
        /// </summary>
        private bool _qrcodelClicked = false;

        /// <summary>
        /// Set while a row tap is being handled, so rapid taps on the list don't open several
        /// scanners at once.
        /// </summary>
        private bool _itemTapped = false;
        /// <summary>
        /// Set between a passed validation and the end of the confirm flow, so a double tap on
        /// confirm pops the page and invokes the callback only once.
        /// </summary>
        private bool _buttonNext_Clicked = false;

        /// <summary>
        /// Every product row of the order, sorted by description; matching, distribution and
        /// validation always work on this full list, never on the filtered view.
        /// </summary>
        public List<OrdemProducaoProdutoDTO> Items { get; }

        /// <summary>
        /// Rows currently shown after a search; it starts as the same list instance as Items and is
        /// replaced by each search.
        /// </summary>
        public List<OrdemProducaoProdutoDTO> FilteredItems { get; set; }

        public ExpedicaoProdutosPage(OrdemProducaoDTO ordemProducao, Action<object> onConfirm)
        {
            _onConfirm = onConfirm;
            _authService = Resolver.Resolve<IAuthService>();
            _settings = Resolver.Resolve<ISettings>();
            _funcionarioService = Resolver.Resolve<IFuncionarioService>();
            _empresaService = Resolver.Resolve<IEmpresaService>();
            _deviceActionService = Resolver.Resolve<IDeviceActionService>();
            _syncService = Resolver.Resolve<ISyncService>();
            _atividadeLancamentoService = Resolver.Resolve<IAtividadeLancamentoService>();
            _apiService = Resolver.Resolve<IApiService>();
            _ordemProducaoService = Resolver.Resolve<IOrdemProducaoService>();
            _produtoComercialService = Resolver.Resolve<IProdutoComercialService>();
            _permissaoService = Resolver.Resolve<IPermissaoService>();

            InitializeComponent();          
            // Uses the integration return code as the title when there is one, and falls back to
            // the order's IdOC when it is null or empty.
            this.Title = string.IsNullOrEmpty(ordemProducao.CodigoRetornoIntegracao)
                    ? $"{ordemProducao.IdOC}"
                    : $"{ordemProducao.CodigoRetornoIntegracao}";


            // Copies the order's products into a new list sorted by Descricao, so the page's
            // sorting does not reorder the order's own collection.
            FilteredItems = Items = new List<OrdemProducaoProdutoDTO>(ordemProducao.Produtos.OrderBy(i => i.Descricao));


            SearchBar = new SearchBar
            {
                Placeholder = AppResources.SearchText,
                VerticalOptions = LayoutOptions.Start
            };


            // Header text with the client name and delivery date; it is built once here and does
            // not update if the order changes.
            var labelCliente = new Label
            {
                FontSize = 16,
                TextColor = Color.FromHex(Constants.Color.Primary),                
                Text = $"{AppResources.Cliente}: {ordemProducao.NomeCliente}\n\r" +
                $"{AppResources.DataEntrega}: {ordemProducao.DataEntrega.ToShortDateString()}\n\r"
            };


            ListView = new ListView
            {
                HasUnevenRows = true
            };

            // Row template: a status icon on the left, then the balance, the quantity, the
            // description and a remove icon, all bound to the OrdemProducaoProdutoDTO of that row.
            ListView.ItemTemplate = new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontSize = 20,
                    TextColor = Color.FromHex(Constants.Color.Primary)
                };
                label.SetBinding(Label.TextProperty, "Descricao", BindingMode.TwoWay);


                var labelSaldo = new Label
                {
                    FontSize = 13,
                    TextColor = Color.FromHex(Constants.Color.Primary),
                    Text = $"{AppResources.Saldo}",
                };
                var labelSaldoAtual = new Label
                {
                    FontSize = 22,
                    TextColor = Color.FromHex(Constants.Color.Primary),
                };
                // Shows the row's current remaining balance, which is the value checked before
                // scanning and when distributing a lot.
                labelSaldoAtual.SetBinding(Label.TextProperty, "PropQuantidadeSaldoAtual", BindingMode.TwoWay);
                var labelQtdSaldo = new Label
                {
                    FontSize = 13,
                    TextColor = Color.FromHex(Constants.Color.Primary),
                    Text = $"{AppResources.QuantidadeAbreviado}",
                };
                var labelQtdSaldoAtual = new Label
                {
                    FontSize = 22,
                    TextColor = Color.FromHex(Constants.Color.Primary),
                };
                // Shows QuantidadeSaldo, the amount ValidateBeforeConfirm compares against the
                // quantity covered by the row's selected lots.
                labelQtdSaldoAtual.SetBinding(Label.TextProperty, "QuantidadeSaldo", BindingMode.TwoWay);
                var gridItem = new Grid
                {
                    RowDefinitions =
                                   {
                                       new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)  }
                                   },
                    ColumnDefinitions =
                                   {
                                       new ColumnDefinition { Width = GridLength.Auto},
                                       new ColumnDefinition { Width = GridLength.Auto},
                                       new ColumnDefinition { Width = GridLength.Auto}
                                   },
                    Margin = new Thickness(10, 5, 0, 5),
                    Padding = new Thickness(0, 5)
                };
                var gridSaldo = new Grid
                {
                    RowDefinitions =
                                   {
                                       new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)  }
                                   },
                    ColumnDefinitions =
                                   {
                                       new ColumnDefinition { Width = GridLength.Auto},
                                       new ColumnDefinition { Width = GridLength.Auto},
                                       new ColumnDefinition { Width = GridLength.Star},
                                       new ColumnDefinition { Width = GridLength.Auto}
                                   },
                    Margin = new Thickness(10, 5, 0, 5),
                    Padding = new Thickness(0, 5)
                };
                // Add labels
                var gridSaldoLabel = new Grid
                {
                    RowDefinitions =
                                       {
                                           new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)  },
                                           new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)  }
                                       },
                    ColumnDefinitions =
                                       {
                                           new ColumnDefinition { Width = GridLength.Auto }
                                       }
                };

                gridSaldoLabel.Children.Add(labelSaldo, 0, 0);
                gridSaldoLabel.Children.Add(
                        new StackLayout()
                        {
                            Children =
                                            {
                            labelSaldoAtual
                                            },
                            VerticalOptions = LayoutOptions.CenterAndExpand
                        }, 0, 1);



                var gridSaldoLabelQtd = new Grid
                {
                    RowDefinitions =
                                       {
                                           new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)  },
                                           new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)  }
                                       },
                    ColumnDefinitions =
                                       {
                                           new ColumnDefinition { Width = GridLength.Auto }
                                       }
                };

                gridSaldoLabelQtd.Children.Add(labelQtdSaldo, 0, 0);
                gridSaldoLabelQtd.Children.Add(
                        new StackLayout()
                        {
                            Children =
                                            {
                            labelQtdSaldoAtual
                                            },
                            VerticalOptions = LayoutOptions.CenterAndExpand
                        }, 0, 1);

                gridSaldo.Children.Add(gridSaldoLabel, 0, 0);
                gridSaldo.Children.Add(gridSaldoLabelQtd, 1, 0);
                gridSaldo.Children.Add(
                        new StackLayout()
                        {
                            Children =
                                            {
                            label
                                            },
                            VerticalOptions = LayoutOptions.CenterAndExpand
                        }, 2, 0);


                var iconLabel = new ExtendedLabel
                {
                    FontSize = 30,
                    FontFamily = "FontAwesome"
                };


                // Icon glyph and colour come from the row, so the icon changes when the row's lot
                // selection changes.
                iconLabel.SetBinding(Label.TextProperty, "IconText", BindingMode.TwoWay);
                iconLabel.SetBinding(Label.TextColorProperty, "IconColor", BindingMode.TwoWay);


                var removeLabel = new ExtendedLabel
                {
                    FontSize = 30,
                    FontFamily = "FontAwesome",
                    Text = FontAwesome.Times,
                    TextColor = Color.FromHex(Constants.Color.Red)
                };

                // The remove icon is visible only when the row's AllowDeleteLotes is true.
                removeLabel.SetBinding(Label.IsVisibleProperty, "AllowDeleteLotes", BindingMode.TwoWay);


                var removeLabelStackLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(0, 0, 5, 0)
                };


                var gestureRecognizer = new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        // Reads the row from the icon label's binding context, which the cell
                        // shares with every view in the template.
                        var p = (OrdemProducaoProdutoDTO)iconLabel.BindingContext;

                        // Asks for confirmation only when the row already has lots; with no lots
                        // the tap does nothing.
                        if (p.OLotesSelecionadosExpedicao.Any())
                        {
                            if (!await DisplayAlert(AppResources.Atencao, AppResources.MensagemDesejaRemoverLotesProducaoSelecionados, AppResources.Sim, AppResources.Nao))
                                return;

                            // Clears the row's selected lots by resetting
                            // LotesSelecionadosExpedicao to an empty string.
                            p.LotesSelecionadosExpedicao = string.Empty;
                        }
                    })
                };


                removeLabel.GestureRecognizers.Add(gestureRecognizer);
                // The same recognizer is attached to the icon and to its padded container, so a
                // tap just beside the icon also triggers removal.
                removeLabelStackLayout.GestureRecognizers.Add(gestureRecognizer);
                removeLabelStackLayout.Children.Add(removeLabel);
                gridSaldo.Children.Add(removeLabelStackLayout, 3, 0);

                var finalLayout1 = new StackLayout()
                {
                    Children =
                                    {
                            iconLabel                                    
                        },
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0, 0, 5, 0)
                };

                var finalLayout3 = new StackLayout()
                {
                    Children =
                                     {
                        gridSaldo
                                     },
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                gridItem.Children.Add(finalLayout1, 0, 0);
                gridItem.Children.Add(finalLayout3, 1, 0);

                return new ExtendedViewCell { View = gridItem };
            });


            // Unsubscribing before subscribing keeps a single handler attached to the event.
            ListView.ItemTapped -= ListView_ItemTapped;
            ListView.ItemTapped += ListView_ItemTapped;
            // The list binds to Items through BindingContext = this; Search later replaces
            // ItemsSource directly with the filtered list.
            ListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Items");
            BindingContext = this;


            var searchGrid = new SearchGrid(this.SearchBar, false, false);

            ButtonConfirm = new ExtendedButton()
            {
                Text = FontAwesome.Check,
                FontFamily = "FontAwesome",
                FontSize = 30,
            };


            var grid = new Grid
            {
                Children =
                        {
                        ListView,
                        new BottomNavigation(ButtonConfirm)
                    },
                BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor)
            };

            // Build the page.
            ButtonConfirm.Clicked -= ButtonConfirm_Clicked;
            // Unsubscribing first keeps a single confirm handler attached to the button.
            ButtonConfirm.Clicked += ButtonConfirm_Clicked;

            Content = grid;

            QrCodeNavButton = new ToolbarItem
            {
                Icon = "ic_qrcode_white_36dp.png",
                Order = ToolbarItemOrder.Primary
            };

            // The toolbar button starts a scan that is not tied to a row, so the lot can match any
            // product of the order.
            QrCodeNavButton.Clicked += QrCodeNavButton_Clicked;
            this.ToolbarItems.Add(QrCodeNavButton);
        }

        /// <summary>
        /// Opens the scanner for the whole order, with the flag keeping it from running twice at
        /// once.
        /// </summary>
        private async void QrCodeNavButton_Clicked(object sender, EventArgs e)
        {
            if (_qrcodelClicked)
                return;

            _qrcodelClicked = true;

            try
            {
                // QrCode.CallScanPage receives the scan routine as a delegate and runs it with no
                // row, so op stays null.
                await QrCode.CallScanPage(() => CallScanPage());
            }
            catch (Exception ex)
            {
                this.LogCrash(ex, "ExpedicaoProdutos/ScanPage");
            }

            // Reached on success and after a logged exception alike, because the catch does not
            // rethrow, so the button is never left locked.
            _qrcodelClicked = false;
        }

        /// <summary>
        /// Pushes the scanner as a modal page. The scan result is handled through the callback, and
        /// op is the tapped row, or null for an order-wide scan.
        /// </summary>
        private async Task CallScanPage(OrdemProducaoProdutoDTO op = null)
        {
            try
            {
                var page = new ScanPage(qrcode =>
                {
                    // The scanner callback is marshalled to the main thread, because navigation,
                    // dialogs and the popup below must run there.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Closes the scanner first, so the alerts and the lot popup appear over
                        // this page and not under the modal.
                        await Navigation.PopModalAsync();

                        if (!string.IsNullOrWhiteSpace(qrcode))
                        {
                            try
                            {
                                // Reads the QR code as a shipment lot; Item2 of the result is cast
                                // to Lote, and any exception here is shown to the user with its
                                // message.
                                var result = await QrCode.ReadQrCodeExpedicao(qrcode, true);
                                // MovimentoLote returns true only when it opened the quantity
                                // popup, and false when it rejected the lot or could not reach the
                                // server.
                                var notify = await MovimentoLote(op, (Lote)result.Item2);


                                // In continuous-reading mode the scanner reopens after the
                                // configured delay, but only after a rejected lot; when the popup
                                // opened, the popup takes over instead.
                                if (!notify && Settings.QrCodeLeituraInfinita)
                                {
                                    await Task.Delay(Settings.QrCodeLeituraInfinitaDelay);
                                    // Recurses with the same op, so a row-specific scan keeps
                                    // targeting that row.
                                    await CallScanPage(op);
                                }
                            }
                            catch (Exception e)
                            {
                                this.LogCrash(e, MethodBase.GetCurrentMethod().Name);
                                await DisplayAlert(AppResources.TitleQRCode, e.Message, AppResources.Ok);
                            }
                        }
                        else
                        {
                            // An empty or blank scan result is reported and not retried, even in
                            // continuous mode.
                            await DisplayAlert(AppResources.TitleQRCode, AppResources.QRCodeNaoReconhecido, AppResources.Ok);
                        }
                    });
                }, Settings.QrCodeLeituraInfinita);


                await Navigation.PushModalAsync(page);
            }
            catch (Exception ex)
            {
                this.LogCrash(ex, "ExpedicaoProdutosPage/ScanPage");
            }
        }

        /// <summary>
        /// Checks a scanned lot against stock rules and the order's products, then opens the popup
        /// that takes the quantity to ship. Returns true once the popup is pushed and false on
        /// every rejection.
        /// </summary>
        private async Task<bool> MovimentoLote(OrdemProducaoProdutoDTO op, Lote lote)
        {

            // The lot is accepted only when both its situation and its status are in the
            // configured stock lists; otherwise the else branch shows a toast.
            if (Settings.SituacaoStatusEstoque.Situacoes.Any(i => i == lote.IdSituacao)
            && Settings.SituacaoStatusEstoque.Statuses.Any(i => i == lote.IdStatus))
            {
                await _deviceActionService.ShowLoadingAsync(AppResources.LoadingProdutosComerciais, false, false);

                // Without ExpedicaoSync, the commercial products for the lot's product are fetched
                // from the API first, so the local copy is current before matching.
                if (!Settings.ExpedicaoSync)
                {
                    await _deviceActionService.ShowLoadingAsync(AppResources.TestConnectivity, false, false);

                    // When the server can't be reached, the loading overlay is hidden and the scan
                    // is rejected, so nothing is read from a stale local store.
                    if (!await _syncService.TestServerConnectivity())
                    {
                        await _deviceActionService.HideLoadingAsync();
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            _deviceActionService.Toast(AppResources.SemConexao, false);
                        });
                        return false;
                    }

                    await _deviceActionService.ShowLoadingAsync(AppResources.LoadingProdutosComerciais, false, false);

                    var listOfProduct = await _produtoComercialService.GetListFromApiByIdProduto(lote.IdProduto);

                    // Deletes each fetched entry from the local store before Populate adds the
                    // fetched list again, so existing entries are replaced and not doubled.
                    foreach (var item in listOfProduct)
                    {
                        await _produtoComercialService.DeleteAsync(item);
                    }

                    await _produtoComercialService.Populate(listOfProduct);
                }

                // Read from local storage in both modes; with ExpedicaoSync on, this is whatever
                // was stored earlier.
                var produtosComerciais = await _produtoComercialService.GetByProdutoId(lote.IdProduto);


                await _deviceActionService.HideLoadingAsync();

                // With no row given, the lot must match some row of the order, either through one
                // of its commercial products or by its own product id.
                if (op == null)
                {
                    if (!Items.Any(i => produtosComerciais.Any(j => j.IdProdutoComercial == i.IdProduto))
                        && Items.All(i => i.IdProduto != lote.IdProduto))
                    {
                        _deviceActionService.Toast(AppResources.ExpedicaoNaoContemProdutoDoLoteInformado, false);
                        return false;
                    }
                }
                else
                {
                    // With a row given, the lot must match that row alone, through a commercial
                    // product or the same product id.
                    if (!produtosComerciais.Any(j => j.IdProdutoComercial == op.IdProduto)
                        && op.IdProduto != lote.IdProduto)
                    {
                        _deviceActionService.Toast(AppResources.ExpedicaoNaoContemProdutoDoLoteInformado, false);
                        return false;
                    }
                }

                // Collects the lots already attached to every row, so the popup receives the
                // order's current selection along with the new lot.
                var lotesSelecionados = new List<LoteDTO>();

                foreach (var item in Items)
                {
                    lotesSelecionados.AddRange(item.OLotesSelecionadosExpedicao);
                }

                // The scanned lot is mapped to a DTO and carries its commercial products, which
                // DistributeLotesToProdutos later uses to match rows.
                var loteDTO = AutoMapper.Mapper.Map<Lote, LoteDTO>(lote);
                loteDTO.ProdutosComerciais = produtosComerciais;

                IEnumerable<OrdemProducaoProdutoDTO> produtosLoteSelecao;

                if (op != null)
                {
                    produtosLoteSelecao = new List<OrdemProducaoProdutoDTO>() { op };
                }
                else
                {
                    // For an order-wide scan, the popup is offered only the rows that still have a
                    // positive balance and match the lot's product; rows that match but have no
                    // balance are left out.
                    produtosLoteSelecao = Items.Where(i => i.PropQuantidadeSaldoAtual > 0
                    && (produtosComerciais.Any(j => j.IdProdutoComercial == i.IdProduto) || i.IdProduto == lote.IdProduto));
                }

                var layout = new ExpedicaoProdutosPopUpLotePage(produtosLoteSelecao, lotesSelecionados, loteDTO);

                // The lot is distributed only when the popup is dismissed by a background tap and
                // the entered quantity is positive; zero or a negative quantity only shows a
                // toast.
                layout.OnCloseWhenBackgroundClicked += async (object sender, EventArgs e) =>
                {
                    var popup = (ExpedicaoProdutosPopUpLotePage)sender;

                    if (popup.Lote.QuantidadeMovimento <= 0)
                    {
                        _deviceActionService.Toast(AppResources.LoteNaoInformadoQuantidade, false);
                        return;
                    }

                    // Passes the captured op, so a row-specific scan distributes only to rows that
                    // share that row's IdPedidoDeVendaProduto.
                    await DistributeLotesToProdutos(popup.Lote, op);
                };

                await PopupNavigation.Instance.PushAsync(layout);

                return true;
            }
            else
            {
                _deviceActionService.Toast(AppResources.LoteNaoEstaSituacaoStatusEstoque, false);
                return false;
            }
        }

        /// <summary>
        /// Starts a scan for the tapped row, but only when that row still has a positive balance.
        /// </summary>
        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {

            try
            {
                if (_itemTapped)
                    return;

                _itemTapped = true;

                if (e.Item == null)
                {
                    _itemTapped = false;
                    return;
                }

                // The row is read from SelectedItem and the selection is then cleared, so the row
                // isn't left highlighted and can be tapped again.
                var v = (OrdemProducaoProdutoDTO)((ListView)sender).SelectedItem;
                ((ListView)sender).SelectedItem = null;

                if (v.PropQuantidadeSaldoAtual <= 0)
                {
                    _deviceActionService.Toast(AppResources.LoteSelecionadoSemSaldo, false);
                    _itemTapped = false;
                    return;
                }

                // Awaits only the pushing of the scanner; the rest of the scan runs later in the
                // scanner callback, so the flag is released once the modal is up.
                await CallScanPage(v);

                _itemTapped = false;
            }
            catch (Exception ex)
            {
                _itemTapped = false;
                this.LogCrash(ex, "ListView_ItemTapped");
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Removing the handler before adding it keeps repeated appearances from stacking
            // TextChanged handlers.
            SearchBar.TextChanged -= SearchBar_TextChanged;
            SearchBar.TextChanged += SearchBar_TextChanged;
        }

        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke is queued through EventQueue, tagged with the product-list event
            // type, and the queued work runs Search on the main thread.
            EventQueue.Enqueue(new ExtendedEvent(() =>
            {
                Device.BeginInvokeOnMainThread(Search);
            }, TipoExtendedEvent.OrdemProducaoProdutos));
        }

        /// <summary>
        /// Filters the full Items list by the search text on every run, so widening the text
        /// restores rows that an earlier search hid.
        /// </summary>
        private void Search()
        {
            try
            {
                var result = ConfigListaExibicao.FilterBase(Items, SearchBar.Text).ToList();
                FilteredItems = result;
                // Assigns the result straight to the list view, replacing the source set by the
                // Items binding.
                ListView.ItemsSource = result;
            }
            catch (Exception e)
            {
                this.LogCrash(e, MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Confirms the shipment once every row is covered. Validation runs before the double-tap
        /// flag, so a failed check leaves the button usable.
        /// </summary>
        private async void ButtonConfirm_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!await ValidateBeforeConfirm())
                    return;

                if (_buttonNext_Clicked)
                    return;

                _buttonNext_Clicked = true;

                // The page is popped before the callback runs, so the caller receives a page that
                // is no longer on the navigation stack.
                await App.NavigationPopAsync();

                _onConfirm?.Invoke(this);
                _buttonNext_Clicked = false;

            }
            catch (Exception ex)
            {
                _itemTapped = false;
                this.LogCrash(ex, "ListView_ItemTapped");
            }
        }

        /// <summary>
        /// Splits one lot across matching rows, giving each row up to its remaining balance in list
        /// order; with produtExp set, only rows that share its IdPedidoDeVendaProduto are
        /// considered. Works synchronously and returns a completed task.
        /// </summary>
        Task DistributeLotesToProdutos(LoteDTO loteSelecionado, OrdemProducaoProdutoDTO produtExp = null)
        {


            foreach (var p in produtExp == null ? Items.Where(i => i.PropQuantidadeSaldoAtual > 0) : Items.Where(i =>
            i.PropQuantidadeSaldoAtual > 0
            && i.IdPedidoDeVendaProduto == produtExp.IdPedidoDeVendaProduto))
            {



                // Copies the row's balance into a local value; the row itself changes only through
                // the lot added at the end of this loop.
                var expPSaldo = p.PropQuantidadeSaldoAtual;
                decimal expPLoteSelecionadosTotal = default(decimal);

                foreach (var item in Items)
                {
                    expPLoteSelecionadosTotal += item.OLotesSelecionadosExpedicao.Where(i => i.Id == loteSelecionado.Id).Sum(j => j.QuantidadeMovimento);
                }

                // Reads what is left of the lot at the start of each row, after earlier rows have
                // taken their share.
                var expQtdMovimento = loteSelecionado.QuantidadeMovimento;

                // Zero left means the lot is used up, so later rows get nothing; a row takes part
                // only when it matches the lot by commercial product or product id.
                if (expQtdMovimento != 0
                && (loteSelecionado.ProdutosComerciais.Any(i => i.IdProdutoComercial == p.IdProduto) || p.IdProduto == loteSelecionado.IdProduto))
                {
                    // Each row receives its own clone of the lot, holding just the quantity
                    // assigned to that row.
                    var v = (LoteDTO)loteSelecionado.Clone();

                    //Atualiza quantidade do lote
                    if (expQtdMovimento >= expPSaldo)
                    {
                        // When the lot covers the whole balance, the clone is cut down to the
                        // balance. Example: with 10 left and a balance of 4, the clone becomes 4,
                        // and the subtraction below leaves 6 for the next row.
                        v.QuantidadeMovimentoView = Utilities.String.FormatNumber(expPSaldo);
                        LoteHelper.CalculateMovimento(v, v.QuantidadeMovimento);
                        expPSaldo = 0;
                    }

                    // When the lot is smaller than the balance, the clone keeps the whole
                    // remaining quantity. Example: with 6 left and a balance of 8, the row takes
                    // 6, and the lot then drops to 0.
                    if (expQtdMovimento < expPSaldo)
                    {
                        expPSaldo -= expQtdMovimento;
                    }

                    // Reduces the source lot by the amount given to this row, through the view
                    // text and a recalculation, so the next row sees only the rest.
                    loteSelecionado.QuantidadeMovimentoView = Utilities.String.FormatNumber(loteSelecionado.QuantidadeMovimento - v.QuantidadeMovimento);
                    LoteHelper.CalculateMovimento(loteSelecionado, loteSelecionado.QuantidadeMovimento);

                    // Attaches the clone to the row through OrdemProducao.AddLoteSelecionado,
                    // which makes it part of that row's selected lots.
                    OrdemProducao.AddLoteSelecionado(p, v);
                }
            }
            return Task.FromResult(0);
        }

        private async Task<bool> ValidateBeforeConfirm()
        {
            // Confirmation needs every row to have its balance covered by its selected lots.
            // Covering more than the balance passes, and an empty list passes.
            if (Items.Any(i => i.QuantidadeAtendidaLotesSelecionados() < i.QuantidadeSaldo))
            {
                _deviceActionService.Toast(AppResources.MensagemExpedicaoParcialAindaPossuiSaldo, false);
                return false;
            }

            return true;
        }

        #region ICrash implementation

        public void LogCrash(Exception e, string subCategory)
        {
            // Logs under the runtime type name of the page, with the caller's label as the
            // subcategory.
            Crash.Log(e, GetType().Name, subCategory);
        }

        #endregion
    }
}
