/*
 * Shows when the last sync happened and any stored failure. It runs a full sync when the button is
 * pressed, or when the page appears if it was built with autoStart. Before syncing it may offer to
 * cancel an ongoing activity, and it checks that the contract key and host settings exist and that
 * the server answers. For the length of the run it subscribes to the shared sync service's
 * ProgressChanged, SyncStarted and SyncEnded events. Progress events add or update one row per
 * item name, tracked in ListSync, and the end event either navigates away or lists the failed
 * item.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEVIA.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SincronizePage : ContentPage, ICrash
    {
        private readonly IConnectivity _connectivity;
        private readonly IDeviceActionService _deviceActionService;
        private readonly IApiService _apiService;
        private readonly IAuthService _authService;
        private readonly ISyncService _syncService;
        private readonly ISettings _settings;
        private readonly IAtividadeLancamentoService _serviceAtividadeLancamento;
        /// <summary>
        /// LalbeLastSynced holds the fixed caption, while LabelLastSynced below holds the formatted
        /// timestamp or the never-synced message.
        /// </summary>
        private Label LalbeLastSynced { get; set; }
        private Label LabelLastSynced { get; set; }
        private Label LabelLastSyncedMessage { get; set; }
        private Button ButtonSincronizar { get; set; }
        public StackLayout StackLayout { get; private set; }
        public ScrollView ScrollView { get; private set; }
        public StackLayout StackLayoutSync { get; set; }
        /// <summary>
        /// True while a click or an automatic start is running a sync, so a further click returns
        /// at once; SyncEnded also clears it.
        /// </summary>
        private bool _buttonSyncClicked = false;
        private bool _autoStart = false;
        /// <summary>
        /// Set true by the first progress event and false by SyncEnded; while true,
        /// OnBackButtonPressed consumes the back press so the page cannot be left mid-sync.
        /// </summary>
        public bool _blockBack = false;
        /// <summary>
        /// Pairs each progress row with the item name it was created for, so a later event for the
        /// same name updates that row instead of adding a new one.
        /// </summary>
        private List<Tuple<StackLayout, string>> ListSync { get; set; }

        public SincronizePage(bool autoStart = false)
        {
            _authService = Resolver.Resolve<IAuthService>();
            _syncService = Resolver.Resolve<ISyncService>();
            _deviceActionService = Resolver.Resolve<IDeviceActionService>();
            _apiService = Resolver.Resolve<IApiService>();
            _connectivity = Resolver.Resolve<IConnectivity>();
            _settings = Resolver.Resolve<ISettings>();
            _serviceAtividadeLancamento = Resolver.Resolve<IAtividadeLancamentoService>();

            // Only read in OnAppearing, where true starts a sync without waiting for a click.
            _autoStart = autoStart;

            InitializeComponent();

            ListSync = new List<Tuple<StackLayout, string>>();

            BindingContext = this;

            Title = AppResources.TitleSincronizacao;

            #region BottomButton

            ButtonSincronizar = new Button
            {
                Text = AppResources.ButtonSincronizar
            };
            #endregion BottomButton
            #region MainStack

            LalbeLastSynced = new Label
            {
                Text = AppResources.LabelLastSynced
            };

            // A stored date before the year 2000 counts as no sync; for example, a LastSynced with
            // year 1 shows the not-performed message instead of "0001/01/01 00:00:00".
            LabelLastSynced = new Label
            {
                Text = (_syncService.LastSynced.HasValue && _syncService.LastSynced.Value.Year >= 2000) ? (_syncService.LastSynced?.ToString("yyyy/MM/dd HH:mm:ss")) : AppResources.MensagemSincronizaçãoNaoRealizada
            };

            // Three cases: the last sync failed and FailedAt has entries, so the first entry is
            // shown; it failed with no entries, so the generic failure text is shown; or it did
            // not fail or was never recorded, so the text is empty.
            LabelLastSyncedMessage = new Label
            {
                Text = _syncService.LastSyncFailed.HasValue && _syncService.LastSyncFailed.Value
                    ? _syncService.FailedAt.Any()
                        ? _syncService.FailedAt.First()
                        : AppResources.SyncFailed
                    : string.Empty
            };
            // Hides the message label in the empty case so it takes no space in the layout.
            LabelLastSyncedMessage.IsVisible = !string.IsNullOrEmpty(LabelLastSyncedMessage.Text);
            var mainStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0, 5),
                Children = { LalbeLastSynced, LabelLastSynced, LabelLastSyncedMessage }
            };

            // Starts hidden and is made visible by the first ProgressChanged call; it receives one
            // row per synced item and one per failed item.
            StackLayoutSync = new StackLayout
            {
                Padding = new Thickness(10, 20, 10, 10),
                IsVisible = false,
                BackgroundColor = Color.Transparent
            };

            // Vertical order on screen: the sync button, then the last-sync block, then the
            // progress rows.
            StackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(15, 20, 15, 20),
                Children = { ButtonSincronizar, mainStack, StackLayoutSync }
            };
            #endregion MainStack

            ScrollView = new ScrollView
            {
                Content = StackLayout
            };

            Content = ScrollView;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The alert only informs the user; the code goes on and subscribes the button, and the
            // automatic start still runs, where a failed server test stops it.
            if (!_connectivity.IsConnected)
            {
                await AlertNoConnection();
            }

            // Attached on every appearance; if it is attached twice, the first copy sets
            // _buttonSyncClicked before awaiting, so the second copy sees the flag and returns.
            ButtonSincronizar.Clicked += ButtonSincronizar_Clicked;

            if (_autoStart)
            {
                // Setting the flag before an automatic start makes manual clicks return early
                // until that sync has ended, also when it stops before it runs.
                _buttonSyncClicked = true;

                await ButtonSync();

                _buttonSyncClicked = false;
            }

        }

        /// <summary>
        /// Guards against overlapping runs: a second click during the awaited sync finds the flag
        /// set and returns without starting another.
        /// </summary>
        private async void ButtonSincronizar_Clicked(object sender, EventArgs e)
        {
            if (_buttonSyncClicked)
                return;

            _buttonSyncClicked = true;
            
            await ButtonSync();

            _buttonSyncClicked = false;
        }

        private async Task AlertNoConnection()
        {
            await DisplayAlert(AppResources.InternetConnectionRequiredTitle, AppResources.InternetConnectionRequiredMessage, AppResources.Ok);
        }

        private async Task ButtonSync()
        {
            // Clears the rows and their lookup list together, so a new run starts with an empty
            // progress view and no stale name matches.
            if (ListSync.Any())
            {
                StackLayoutSync.Children.Clear();
                ListSync.Clear();
            }

            await SyncAsync();
        }

        /// <summary>
        /// Runs three gates in order (ongoing activity, configuration, server reachability) before
        /// starting the full sync. Each failed gate shows an alert and returns, so the sync only
        /// starts when all three pass.
        /// </summary>
        private async Task SyncAsync()
        {
            try
            {
                // An ongoing activity launch blocks syncing: the user may cancel it, but even
                // after a successful cancel the method returns without syncing.
                if (await AtividadeLancamento.CheckOnGoingAtividadeLancamento())
                {
                    if (!await DisplayAlert(AppResources.Atencao, AppResources.MensagemDesejaCancelarAtividade, AppResources.Sim, AppResources.Nao))
                    {
                        return;
                    }

                    try
                    {
                        await _deviceActionService.ShowLoadingAsync(AppResources.CancelingAtividadeLancamento, false, false);

                        // After the activity is cancelled, the stored current-launch setting is
                        // cleared, and the menu and home pages are refreshed so they stop showing
                        // the cancelled activity.
                        await AtividadeLancamento.CancelarAtividadeLancamento();

                        _settings.AddOrUpdateValue("LancamentoAtividadeCurrent", null);

                        await _deviceActionService.HideLoadingAsync();

                        _deviceActionService.Toast(AppResources.MensagemAtividadeCancelada, false);

                        App.RefreshMenuPage();
                        App.RefreshHomePage();

                        await DisplayAlert(AppResources.Atencao, AppResources.MensagemAtividadeCancelada, AppResources.Ok);
                    }
                    catch (Exception ex)
                    {
                        LogCrash(ex, MethodBase.GetCurrentMethod().Name);
                        await DisplayAlert(AppResources.Atencao, AppResources.MensagemFalhaInesperada, AppResources.Ok);
                    }
                    // Returns in every branch of the ongoing-activity case, so the user has to
                    // press sync again once the activity is gone.
                    return;
                }

                await _deviceActionService.ShowLoadingAsync(AppResources.TestConnectivity, false, false);

                bool testConnectivityResult = false;

                // Both the contract key and the host must be non-empty; if either is missing, the
                // loading overlay is hidden and the user is sent to ConfigPage instead of testing
                // the server.
                if (!string.IsNullOrEmpty(_settings.GetValueOrDefault("Setttings_ContractKey", null)) && !string.IsNullOrEmpty(_settings.GetValueOrDefault("Setttings_Host", null)))
                {
                    testConnectivityResult = await _apiService.TestServerConnectivity();
                }
                else
                {
                    await _deviceActionService.HideLoadingAsync();
                    await DisplayAlert(AppResources.ConfigTitle, AppResources.NecessarioRealizarConfiguracao, AppResources.Ok);
                    await App.NavigatePushAsync(new ConfigPage());
                    return;
                }

                await _deviceActionService.HideLoadingAsync();

                // An unreachable server ends the attempt with an alert; the sync service is never
                // subscribed to or called.
                if (!testConnectivityResult)
                {
                    await DisplayAlert(AppResources.ConfigTitle, AppResources.SemConexao, AppResources.Ok);
                    return;
                }

                // Removes this page's handler before adding it again, so each event has one
                // subscription from this page, even when a previous run left one attached.
                if (_syncService.ProgressChanged != null)
                {
                    _syncService.ProgressChanged -= ProgressChanged;
                }
                _syncService.ProgressChanged += ProgressChanged;

                if (_syncService.SyncStarted != null)
                {
                    _syncService.SyncStarted -= SyncStarted;
                }
                _syncService.SyncStarted += SyncStarted;

                if (_syncService.SyncEnded != null)
                {
                    _syncService.SyncEnded -= SyncEnded;
                }
                _syncService.SyncEnded += SyncEnded;
                try
                {
                    var full = true;
                    // FullSyncAsync runs on a worker thread, so its events can arrive off the UI
                    // thread; each handler therefore marshals UI work to the main thread.
                    await Task.Run(() => _syncService.FullSyncAsync(full));
                }
                catch (Exception ex)
                {
                    LogCrash(ex, MethodBase.GetCurrentMethod().Name);
                    _deviceActionService.Toast(AppResources.SyncFailed, false);

                    // The exception's own message is shown to the user, after the failure toast.
                    await DisplayAlert(AppResources.SyncTitle, ex.Message, AppResources.Ok);
                }
                finally
                {
                    // The sync has ended: the page leaves the shared service, so a later sync
                    // started from another page does not run this page's ending too.
                    _syncService.ProgressChanged -= ProgressChanged;
                    _syncService.SyncStarted -= SyncStarted;
                    _syncService.SyncEnded -= SyncEnded;
                }
            }
            catch (Exception ex)
            {
                // Only logs; exceptions from the gates above end the attempt without any alert.
                LogCrash(ex, MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Only shows a toast; it changes neither the flags nor the rows.
        /// </summary>
        private void SyncStarted(object sender, ExtendedSyncEventArgs e)
        {
            _deviceActionService.Toast(AppResources.SyncStarted, false);
        }

        private async void SyncEnded(object sender, ExtendedSyncEventArgs e)
        {
            // Cleared before the main-thread work is queued, so the back button works again as
            // soon as the end event fires.
            _blockBack = false;

            // All view changes and navigation run on the main thread, because the event may be
            // raised from the worker thread started in SyncAsync.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Re-enables the button as soon as the sync ends; the click handler and the
                    // automatic start reset it again once the sync's task has returned.
                    _buttonSyncClicked = false;

                    // On success the page refreshes the menu and home pages, waits 200 ms after
                    // the completion toast, and then leaves in one of three ways.
                    if (e.Success)
                    {
                        App.RefreshMenuPage();
                        App.RefreshHomePage();

                        _deviceActionService.Toast(AppResources.SyncingComplete, false);
                        await Task.Delay(200);

                        // If the user is no longer authenticated, the menu goes to LoginPage; if
                        // LogoutAfterSync is set, the user is logged out and sent there too;
                        // otherwise the page is popped.
                        if (!_authService.IsAuthenticated)
                        {
                            await App.MenuNavigateNewPage(new LoginPage());
                        }
                        else
                        {
                            if (Utilities.Helpers.Settings.LogoutAfterSync)
                            {
                                _authService.LogOut();

                                App.RefreshMenuPage();
                                App.RefreshHomePage();

                                await App.MenuNavigateNewPage(new LoginPage());
                            }
                            else
                            {
                                await App.NavigationPopAsync();
                            }
                        }
                    }
                    else
                    {
                        // The failed item gets a red row, for example "Clientes - " followed by
                        // the failure text when e.Item is "Clientes".
                        var SyncFailed = e.Item + " - " + AppResources.SyncFailed;

                        var StackSyncFailed = new StackLayout
                        {
                            Children = {

                                new BoxView()
                                {
                                    HeightRequest = 1,
                                    Color = Color.Red
                                },
                                new Grid
                                {
                                    RowDefinitions =
                                    {
                                        new RowDefinition{ Height = GridLength.Auto }
                                    },
                                    ColumnDefinitions =
                                    {
                                        new ColumnDefinition{ Width = GridLength.Auto }
                                    },
                                    Children =
                                    {
                                        {
                                            new Label
                                            {
                                                Text = SyncFailed,
                                                TextColor = Color.Red,
                                                FontSize = 19
                                            },1,0
                                        }
                                    }
                                },
                                new BoxView()
                                {
                                    HeightRequest = 1,
                                    Color = Color.Red
                                },
                            },
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };

                        StackLayoutSync.Children.Add(StackSyncFailed);
                        // The failure row is recorded under the item name like a progress row, so
                        // ListSync.First in ProgressChanged can find whichever row for that name
                        // was added first.
                        ListSync.Add(new Tuple<StackLayout, string>(StackSyncFailed, e.Item));

                        // When online activity sync failed, the alert is followed by a 500 ms
                        // pause and then the activity list, so the user can check the pending
                        // launches.
                        if (e.SyncAtividadeOnlineFailed)
                        {
                            await DisplayAlert(AppResources.Atencao, AppResources.VerifiqueLancamentoComSincronizacaoOnlinePendentes, AppResources.Ok);

                            await Task.Delay(500);

                            await Utilities.Helpers.List.CallAtividadesListAsync(_serviceAtividadeLancamento, _deviceActionService, _settings, false, true);
                        }
                    }

                }
                catch (Exception ex)
                {
                    LogCrash(ex, MethodBase.GetCurrentMethod().Name);
                }

            });
        }

        /// <summary>
        /// Adds a row for each new item name and updates that row when an event for the same name
        /// arrives again.
        /// </summary>
        private void ProgressChanged(object sender, ExtendedSyncEventArgs e)
        {
            // Events without an item name are ignored entirely and do not set _blockBack.
            if (e?.Item == null)
                return;

            _blockBack = true;

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    StackLayoutSync.IsVisible = true;

                    // Rows are matched by exact item name; the first matching entry in ListSync is
                    // the one updated.
                    if (ListSync.Any(i => i.Item2 == e.Item))
                    {
                        // Takes the children of the matched row's StackLayout: two BoxViews and
                        // one Grid, where the Grid is the part to update.
                        var gridTemp = ListSync[ListSync.IndexOf(ListSync.First(j => j.Item2 == e.Item))].Item1.Children;

                        foreach (var temp in gridTemp)
                        {
                            // The Grid's last child is replaced: on the first update that is the
                            // ActivityIndicator added last, and later it is the icon from the
                            // previous update. For example, a second event for "X" with Success
                            // true swaps the spinner for a checked square in the primary color,
                            // and with Success false for an empty red square.
                            if (temp.GetType() == typeof(Grid))
                            {
                                ((Grid)temp).Children.RemoveAt(((Grid)temp).Children.Count - 1);

                                ((Grid)temp).Children.Add(
                                new ExtendedLabel
                                {
                                    Text = e.Success ? FontAwesome.CheckSquare : FontAwesome.Square,
                                    FontFamily = "FontAwesome",
                                    FontSize = 30,
                                    IsEnabled = false,
                                    TextColor = e.Success ? Color.FromHex(Constants.Color.Primary) : Color.Red
                                }, 0, 0);
                            }
                        }
                    }
                    else
                    {
                        // A new row has a 60-wide column 0 holding a running spinner and an
                        // auto-width column 1 holding the item name, framed by two thin lines.
                        var stackSync = new StackLayout
                        {
                            Children = {

                                new BoxView()
                                {
                                    HeightRequest = 1,
                                    Color = Color.FromHex(Constants.Color.Statusbar)
                                },
                                new Grid
                                {

                                    RowDefinitions =
                                    {
                                        new RowDefinition{ Height = GridLength.Auto }
                                    },
                                    ColumnDefinitions =
                                    {
                                        new ColumnDefinition{ Width = 60 },
                                        new ColumnDefinition{ Width = GridLength.Auto }
                                    },
                                    Children =
                                    {
                                        {
                                            new Label
                                            {
                                                Text = e.Item,
                                                TextColor = Color.FromHex(Constants.Color.Primary),
                                                FontSize = 19
                                            },1,0
                                        },
                                        {
                                            new ActivityIndicator {
                                                Color = Color.FromHex(Constants.Color.Primary),
                                                HorizontalOptions = LayoutOptions.Start,
                                                VerticalOptions = LayoutOptions.Center,
                                                WidthRequest = 30,
                                                HeightRequest = 30,
                                                IsVisible = true,
                                                IsRunning = true
                                            }, 0,0
                                        }
                                    }
                                },
                                new BoxView()
                                {
                                    HeightRequest = 1,
                                    Color = Color.FromHex(Constants.Color.Statusbar)
                                },
                            },
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };
                        // The row is added to the screen and to ListSync together, so later events
                        // for this item name can find it.
                        StackLayoutSync.Children.Add(stackSync);
                        ListSync.Add(new Tuple<StackLayout, string>(stackSync, e.Item));
                    }
                }
                catch (Exception ex)
                {
                    LogCrash(ex, MethodBase.GetCurrentMethod().Name);
                }
            });
        }

        /// <summary>
        /// Returning true tells the platform the back press was handled, which keeps the page open
        /// while progress is being reported.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (_blockBack)
            {
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }

        /// <summary>
        /// Records the exception with the page's runtime type name as category and the given method
        /// name as subcategory.
        /// </summary>
        public void LogCrash(Exception e, string subCategory)
        {
            Crash.Log(e, GetType().Name, subCategory);
        }
    }
}
