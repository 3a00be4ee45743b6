/*
 * Builds a settings screen in code and keeps each option in step with the stored settings. The
 * constructor resolves the settings, device, API and config services, reads each stored option
 * into a switch or picker, and stacks a server section above a two-column grid of options.
 * OnAppearing hooks every switch and both pickers to handlers that write the new value back under
 * the same key string the constructor read. The QR-code button opens a scan page whose callback
 * parses the scanned key, fetches a connection string, stores contract key, subscription id and
 * host, tests connectivity and then opens synchronization. Bool fields act as re-entry guards so a
 * tap on a button whose work is still running returns at once.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using Plugin.Settings.Abstractions;

namespace FENLEVIA.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigPage : ContentPage, ICrash
    {
        #region Fields

        /// <summary>
        /// Resolved once in the constructor through Resolver; _settings must exist before any
        /// control is built because every initial switch and picker value is read from it.
        /// </summary>
        private readonly IConfigService _configService;
        private readonly IDeviceActionService _deviceActionService;
        private readonly IApiService _apiService;
        private readonly ISettings _settings;

        /// <summary>
        /// Re-entry guard for OnTestButtonClicked: set on entry and cleared after the try/catch, so
        /// a second tap while the connectivity test is awaited does nothing.
        /// </summary>
        private bool _onTestButtonClicked;
        /// <summary>
        /// Re-entry guard for the QR-code button, set while QrCode.CallScanPage is awaited and
        /// cleared afterwards, also after a logged exception.
        /// </summary>
        private bool _onQrCodeButtonClicked;

        #endregion

        /// <summary>
        /// Controls are kept as properties so OnAppearing can attach handlers to them and the
        /// handlers and the scan callback can read or update them later.
        /// </summary>
        private Label LabelServidor { get; set; }
        private Entry EntryHost { get; set; }
        private Button ButtonQrcode { get; set; }
        private Button ButtonTest { get; set; }
        private Button ButtonTestCrash { get; set; }
        private Label LabelMessage { get; set; }

        private Switch LogoutAfterSync { get;set; }
        private Switch LancamentoAtividade_SalvarAndamento { get; set; }
        private Switch AplicarCoresListaLotes { get; set; }
        private Switch AdicionarFuncionarioLogadoLancamentoAtividade { get; set; }
        private Picker PhotoQuality { get; set; }
        private Switch QrCodeLeituraInfinita { get; set; }
        private Picker QrCodeLeituraInfinitaDelay { get; set; }
        private Switch UnidadesFuncionarioSugestaoColheita { get; set; }
        private Switch ExibirConfirmacaoParaLancamentoAtividade { get; set; }
        private Switch ExpedicaoSync { get; set; }

        private Label LabelLancamentoAtividade_SalvarAndamento { get; set; }
        private Label LabelAplicarCoresListaLotes { get; set; }
        private Label LabelLogoutAfterSync { get; set; }
        private Label LabelAdicionarFuncionarioLogadoLancamentoAtividade { get; set; }
        private Label LabelQrCodeLeituraInfinita { get; set; }
        private Label LabelQrCodeLeituraInfinitaDelay { get; set; }
        private Label LabelUnidadesFuncionarioSugestaoColheita { get; set; }
        private Label LabelExibirConfirmacaoParaLancamentoAtividade { get; set; }
        private Label LabelExpedicaoSync { get; set; }

        public ConfigPage()
        {
            // Services are resolved before the controls because the constructor reads _settings
            // for every initial value below.
            _settings = Resolver.Resolve<ISettings>();
            _deviceActionService = Resolver.Resolve<IDeviceActionService>();
            _apiService = Resolver.Resolve<IApiService>();
            _configService = Resolver.Resolve<IConfigService>();

            Title = AppResources.TitleConfiguracao;

            LabelServidor = new Label { Text = AppResources.LabelServidor };
            // The disabled entry only shows whether a host is stored, never the host itself: a
            // missing or empty host gives the not-configured text. CallScanPage switches it to the
            // configured text after a successful lookup.
            EntryHost = new Entry
            {
                Placeholder = AppResources.PlaceHolderHost,
                Text = string.IsNullOrEmpty(_settings.GetValueOrDefault("Setttings_Host", string.Empty)) ? AppResources.NaoConfigurado : AppResources.Configurado,
                IsEnabled = false,
                HorizontalTextAlignment = TextAlignment.Center
            };

            ButtonQrcode = new Button { Text = AppResources.ButtonQRCodeConfigurar };
            ButtonTestCrash = new Button { Text = AppResources.ButtonTestCrash };
            ButtonTest = new Button { Text = AppResources.ButtonTestConnectivity };


            // Logout ao sincronizar
            LogoutAfterSync = new Switch { IsToggled = _settings.GetValueOrDefault("Setttings_LogoutAfterSync", false) };

            // Salvar andamento das atividades para sincronizar com o servidor de tempos em tempos
            LancamentoAtividade_SalvarAndamento = new Switch { IsToggled = _settings.GetValueOrDefault("Setttings_LancamentoAtividade_SalvarAndamento", true) };

            // Aplica cores na pagina de listagem dos lotes
            AplicarCoresListaLotes = new Switch { IsToggled = _settings.GetValueOrDefault("Setttings_Lista_LotesAplicarCores", true) };

            // Adicionar o funcionario atual à lista do lançamento de atividade
            AdicionarFuncionarioLogadoLancamentoAtividade = new Switch { IsToggled = _settings.GetValueOrDefault("Settings_Lista_AdicionarFuncionarioLogadoLancamentoAtividade", false) };

            // Controla a qualidade em % das fotos 
            PhotoQuality = new Picker
            {
                Items =
                {
                    AppResources.ConfigPhotoQualityLow,
                    AppResources.ConfigPhotoQualityMedium,
                    AppResources.ConfigPhotoQualityHigh
                },
                VerticalOptions = LayoutOptions.CenterAndExpand,
                SelectedIndex = _settings.GetValueOrDefault("Setttings_Photo_Quality", 100) == 50 ? 1 : _settings.GetValueOrDefault("Setttings_Photo_Quality", 100) == 0 ? 0 : 2
            };

            // Defaults to off when the key is absent;
            // UnidadesFuncionarioSugestaoColheita_OnChanged writes under the identical key string,
            // so renaming one without the other would break the round trip.
            UnidadesFuncionarioSugestaoColheita = new Switch { IsToggled = _settings.GetValueOrDefault("Settings_UnidadesFuncionarioSugestaoQuantidadeColhieta", false) };
            
            // QRCODE leitura infinita
            QrCodeLeituraInfinita = new Switch { IsToggled = _settings.GetValueOrDefault("Settings_Lista_QrCode_LeituraInfinita", false) };

            // Both switches default to off, and their handlers write back under the same key
            // strings used here.
            ExibirConfirmacaoParaLancamentoAtividade = new Switch { IsToggled = _settings.GetValueOrDefault("Settings_ExibirTelaDeConfirmacaoDeLancamento", false) };
            ExpedicaoSync = new Switch { IsToggled = _settings.GetValueOrDefault("Settings_Expedicao", false) };

            // Every option label uses font size 16 and centred vertical options so it lines up
            // with the control placed beside it in column 1.
            LabelExpedicaoSync = new Label { Text = AppResources.SettingExpedicao, FontSize = 16, VerticalOptions = LayoutOptions.CenterAndExpand };
            // Kept as a local because nothing refers to this label after it is placed in the grid.
            var labelPhotoQuality = new Label { Text = AppResources.SettingPhotoQualirtPlaceHolder, FontSize = 16, VerticalOptions = LayoutOptions.CenterAndExpand };
            LabelLogoutAfterSync = new Label { Text = AppResources.LogoutAfterSync, FontSize = 16, VerticalOptions = LayoutOptions.CenterAndExpand };
            LabelLancamentoAtividade_SalvarAndamento = new Label { Text = AppResources.SettingAtividadeLancamentoSalvarAndamento, FontSize = 16, VerticalOptions = LayoutOptions.CenterAndExpand };
            LabelAplicarCoresListaLotes = new Label { Text = AppResources.SettingAplicarCoreListaLotes, FontSize = 16, VerticalOptions = LayoutOptions.CenterAndExpand };
            LabelAdicionarFuncionarioLogadoLancamentoAtividade = new Label { Text = AppResources.SettingAdicionarFuncionarioLogadoLancamentoAtividade, FontSize = 16, VerticalOptions = LayoutOptions.CenterAndExpand };
            LabelUnidadesFuncionarioSugestaoColheita = new Label { Text = AppResources.SettingUnidadesFuncionarioSugestaoColheita, FontSize = 16, VerticalOptions = LayoutOptions.CenterAndExpand };
            LabelQrCodeLeituraInfinita = new Label { Text = AppResources.SettingQRCodeLeituraInfinita, FontSize = 16, VerticalOptions = LayoutOptions.CenterAndExpand };
            LabelQrCodeLeituraInfinitaDelay = new Label { Text = AppResources.SettingQRCodeLeituraInfinitaDelay, FontSize = 16, VerticalOptions = LayoutOptions.CenterAndExpand };
            // The initial index maps stored milliseconds to a picker position: 500, which is also
            // the default when nothing is stored, selects index 1, 200 selects index 0, and any
            // other value, such as 1000, selects index 2. QrCodeLeituraInfinitaDelayChanged maps
            // back the other way, so choosing index 0 stores 200 and reopening the page selects
            // index 0 again.
            QrCodeLeituraInfinitaDelay = new Picker
                                         {
                                             Items =
                                             {
                                                 AppResources.ConfigPQRCodeLeituraInfinitaDelayRapido100,
                                                 AppResources.ConfigPQRCodeLeituraInfinitaDelayMedio250,
                                                 AppResources.ConfigPQRCodeLeituraInfinitaDelayAlto500
                                             },
                                             VerticalOptions = LayoutOptions.CenterAndExpand,
                                             SelectedIndex = _settings.GetValueOrDefault("Settings_Lista_QrCode_LeituraInfinitaDelay", 500) == 500
                                                                 ? 1
                                                                 : _settings.GetValueOrDefault("Settings_Lista_QrCode_LeituraInfinitaDelay", 500) == 200
                                                                     ? 0
                                                                     : 2
                                         };
            LabelExibirConfirmacaoParaLancamentoAtividade = new Label { Text = AppResources.SettingMostrarTelaDeConfirmacao, FontSize = 16, VerticalOptions = LayoutOptions.CenterAndExpand };

            // Columns split the width 3:1 between label and control; on a 400-unit-wide grid that
            // gives 300 for the label and 100 for the switch or picker.
            var gridopcoes = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                }
            };
            
            // Each pair goes through Children.Add(view, column, row); the label line
            // pre-increments gridRow and its control reuses the value, so photo quality lands in
            // row 0, expedição in row 1 and the confirmation option in row 9. Moving a pair means
            // moving both lines and keeping the increment on the label line.
            var gridRow = 0;
            
            gridopcoes.Children.Add(labelPhotoQuality, 0, gridRow);
            gridopcoes.Children.Add(PhotoQuality, 1, gridRow);

            // EXPEDIÇÃO
            gridopcoes.Children.Add(LabelExpedicaoSync, 0, ++gridRow);
            gridopcoes.Children.Add(ExpedicaoSync, 1, gridRow);

            gridopcoes.Children.Add(LabelLogoutAfterSync, 0, ++gridRow);
            gridopcoes.Children.Add(LogoutAfterSync, 1, gridRow);
            
            gridopcoes.Children.Add(LabelLancamentoAtividade_SalvarAndamento, 0, ++gridRow);
            gridopcoes.Children.Add(LancamentoAtividade_SalvarAndamento, 1, gridRow);
            
            gridopcoes.Children.Add(LabelAplicarCoresListaLotes, 0, ++gridRow);
            gridopcoes.Children.Add(AplicarCoresListaLotes, 1, gridRow);
            
            gridopcoes.Children.Add(LabelAdicionarFuncionarioLogadoLancamentoAtividade, 0, ++gridRow);
            gridopcoes.Children.Add(AdicionarFuncionarioLogadoLancamentoAtividade, 1, gridRow);
            
            gridopcoes.Children.Add(LabelUnidadesFuncionarioSugestaoColheita, 0, ++gridRow);
            gridopcoes.Children.Add(UnidadesFuncionarioSugestaoColheita, 1, gridRow);
            
            gridopcoes.Children.Add(LabelQrCodeLeituraInfinita, 0, ++gridRow);
            gridopcoes.Children.Add(QrCodeLeituraInfinita, 1, gridRow);

            gridopcoes.Children.Add(LabelQrCodeLeituraInfinitaDelay, 0, ++gridRow);
            gridopcoes.Children.Add(QrCodeLeituraInfinitaDelay, 1, gridRow);

            gridopcoes.Children.Add(LabelExibirConfirmacaoParaLancamentoAtividade, 0, ++gridRow);
            gridopcoes.Children.Add(ExibirConfirmacaoParaLancamentoAtividade, 1, gridRow);
            
            BindingContext = this;
            
            // Thickness(15, 20) gives 15 units of padding left and right and 20 top and bottom.
            var stackLayout = new StackLayout
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                Padding = new Thickness(15, 20)
                            };

            // The order of these Add calls is the top-to-bottom order on screen: server label,
            // host status, QR button, test button, then the option grid.
            stackLayout.Children.Add(LabelServidor);
            stackLayout.Children.Add(EntryHost);
            stackLayout.Children.Add(ButtonQrcode);
            stackLayout.Children.Add(ButtonTest);
            stackLayout.Children.Add(gridopcoes);
            
            // Wrapping the stack in a ScrollView lets the ten option rows scroll when they are
            // taller than the screen.
            Content = new ScrollView { Content = stackLayout};
            
        }

        /// <summary>
        /// Runs each time the page becomes visible, including on return from the scan page. Each
        /// handler is removed before being added, so repeated appearances leave exactly one
        /// subscription per event. Because subscribing happens here and not in the constructor, the
        /// initial IsToggled and SelectedIndex values set there do not trigger a write back to
        /// settings.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            ButtonQrcode.Clicked -= OnQrCodeButtonClicked;
            ButtonQrcode.Clicked += OnQrCodeButtonClicked;

            PhotoQuality.SelectedIndexChanged -= PhotoQualityOnSelectedIndexChanged;
            PhotoQuality.SelectedIndexChanged += PhotoQualityOnSelectedIndexChanged;

            ButtonTest.Clicked -= OnTestButtonClicked;
            ButtonTest.Clicked += OnTestButtonClicked;
            
            LogoutAfterSync.Toggled -= LogoutAfterSync_OnChanged;
            LogoutAfterSync.Toggled += LogoutAfterSync_OnChanged;

            LancamentoAtividade_SalvarAndamento.Toggled -= LancamentoAtividade_SalvarAndamento_OnChanged;
            LancamentoAtividade_SalvarAndamento.Toggled += LancamentoAtividade_SalvarAndamento_OnChanged;

            AplicarCoresListaLotes.Toggled -= AplicarCoresListaLotes_OnChanged;
            AplicarCoresListaLotes.Toggled += AplicarCoresListaLotes_OnChanged;

            ButtonTestCrash.Clicked -= OnButtonTestCrashClicked;
            ButtonTestCrash.Clicked += OnButtonTestCrashClicked;

            AdicionarFuncionarioLogadoLancamentoAtividade.Toggled -= AdicionarFuncionarioLogadoLancamentoAtividade_OnChanged;
            AdicionarFuncionarioLogadoLancamentoAtividade.Toggled += AdicionarFuncionarioLogadoLancamentoAtividade_OnChanged;

            QrCodeLeituraInfinita.Toggled -= QrCodeLeituraInfinita_OnChanged;
            QrCodeLeituraInfinita.Toggled += QrCodeLeituraInfinita_OnChanged;

            QrCodeLeituraInfinitaDelay.SelectedIndexChanged -= QrCodeLeituraInfinitaDelayChanged;
            QrCodeLeituraInfinitaDelay.SelectedIndexChanged += QrCodeLeituraInfinitaDelayChanged;
            
            UnidadesFuncionarioSugestaoColheita.Toggled -= UnidadesFuncionarioSugestaoColheita_OnChanged;
            UnidadesFuncionarioSugestaoColheita.Toggled += UnidadesFuncionarioSugestaoColheita_OnChanged;
            
            ExibirConfirmacaoParaLancamentoAtividade.Toggled -= ExibirConfirmacaoParaLancamentoAtividade_OnChanged;
            ExibirConfirmacaoParaLancamentoAtividade.Toggled += ExibirConfirmacaoParaLancamentoAtividade_OnChanged;

            ExpedicaoSync.Toggled -= Expedicao_OnChanged;
            ExpedicaoSync.Toggled += Expedicao_OnChanged;
        }

        /// <summary>
        /// Turns the picker position into milliseconds: 0 gives 200, 1 gives 500, 2 gives 1000. Any
        /// other index, such as -1 when nothing is selected, falls to the default of 500, the same
        /// value the constructor assumes when the key is absent.
        /// </summary>
        private void QrCodeLeituraInfinitaDelayChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            
            int value;
            switch (picker.SelectedIndex)
            {
                case 0:
                    value = 200;
                    break;
                case 1:
                    value = 500;
                    break;
                case 2:
                    value = 1000;
                    break;
                default:
                    value = 500;
                    break;
            }

            _settings.AddOrUpdateValue("Settings_Lista_QrCode_LeituraInfinitaDelay", value);
        }

        /// <summary>
        /// Turns the picker position into a percentage: 0 gives 0, 1 gives 50, 2 gives 100, and any
        /// other index stores 100. The constructor reverses this, so 50 reads back as index 1, 0 as
        /// index 0 and any other stored value as index 2.
        /// </summary>
        private void PhotoQualityOnSelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            var text = picker.SelectedIndex;
            int value;
            switch (text){
                case 0:
                    value = 0;
                    break;
                case 1:
                    value = 50;
                    break;
                case 2:
                    value = 100;
                    break;
                default:
                    value = 100;
                    break;
            }
            _settings.AddOrUpdateValue("Setttings_Photo_Quality", value);
        }

        /// <summary>
        /// Parses the entry text as an integer and clamps it to 0..100 before storing it under the
        /// same key as the photo-quality picker. Text that does not parse leaves value at 0, so
        /// "abc" stores 0, "150" stores 100 and "-5" stores 0; the entry text is rewritten to the
        /// clamped number.
        /// </summary>
        private void PhotoQuality_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry) sender;
            int.TryParse(entry.Text, out var value);

            if (value > 100)
                value = 100;
	        
            if (value < 0)
                value = 0;

            entry.Text = value.ToString();
            
            _settings.AddOrUpdateValue("Setttings_Photo_Quality", value);
        }

        /// <summary>
        /// The switch handlers read IsToggled from the control rather than from the event
        /// arguments. At event time both hold the new state, and each key string matches the one
        /// the constructor reads.
        /// </summary>
        private void AplicarCoresListaLotes_OnChanged(object sender, ToggledEventArgs e)
        {
            _settings.AddOrUpdateValue("Setttings_Lista_LotesAplicarCores", AplicarCoresListaLotes.IsToggled);
        }

        private void AdicionarFuncionarioLogadoLancamentoAtividade_OnChanged(object sender, ToggledEventArgs e)
        {
            _settings.AddOrUpdateValue("Settings_Lista_AdicionarFuncionarioLogadoLancamentoAtividade", AdicionarFuncionarioLogadoLancamentoAtividade.IsToggled);
        }
        
        /// <summary>
        /// Written under the same key the constructor uses to restore this switch, so the two
        /// strings must stay identical.
        /// </summary>
        private void UnidadesFuncionarioSugestaoColheita_OnChanged(object sender, ToggledEventArgs e)
        {
            _settings.AddOrUpdateValue("Settings_UnidadesFuncionarioSugestaoQuantidadeColhieta", UnidadesFuncionarioSugestaoColheita.IsToggled);
        }

        private void ExibirConfirmacaoParaLancamentoAtividade_OnChanged(object sender, ToggledEventArgs e)
        {
            _settings.AddOrUpdateValue("Settings_ExibirTelaDeConfirmacaoDeLancamento", ExibirConfirmacaoParaLancamentoAtividade.IsToggled);
        }
        
        
        /// <summary>
        /// Stored under the key the constructor reads; the delay picker below keeps its own
        /// separate key.
        /// </summary>
        private void QrCodeLeituraInfinita_OnChanged(object sender, ToggledEventArgs e)
        {
            _settings.AddOrUpdateValue("Settings_Lista_QrCode_LeituraInfinita", QrCodeLeituraInfinita.IsToggled);
        }

        private void LancamentoAtividade_SalvarAndamento_OnChanged(object sender, ToggledEventArgs e)
        {
            _settings.AddOrUpdateValue("Setttings_LancamentoAtividade_SalvarAndamento", LancamentoAtividade_SalvarAndamento.IsToggled);
        }

        private void LogoutAfterSync_OnChanged(object sender, ToggledEventArgs e)
        {
            _settings.AddOrUpdateValue("Setttings_LogoutAfterSync", LogoutAfterSync.IsToggled);
        }
        
        /// <summary>
        /// Stores the state of the ExpedicaoSync switch, which sits in grid row 1.
        /// </summary>
        private void Expedicao_OnChanged(object sender, ToggledEventArgs e)
        {
            _settings.AddOrUpdateValue("Settings_Expedicao", ExpedicaoSync.IsToggled);
        }

        /// <summary>
        /// Throws on purpose to exercise crash reporting. Because the method is async void, the
        /// exception is not captured in a Task; it is raised on the UI synchronization context
        /// instead of returning to the event source.
        /// </summary>
        private async void OnButtonTestCrashClicked(object sender, EventArgs e)
        {
            if (_onQrCodeButtonClicked)
                return;

            _onQrCodeButtonClicked = true;
            
            throw new Exception($"Button clicked TEST CRASH {DateTime.UtcNow}");
        }

        /// <summary>
        /// QrCode.CallScanPage wraps CallScanPage, and any exception that reaches here is logged
        /// with the subcategory "ConfigPage/ScanPage". CallScanPage returns once the scan page has
        /// been pushed, so the guard is cleared when the page appears, not when scanning finishes.
        /// </summary>
        private async void OnQrCodeButtonClicked(object sender, EventArgs e)
        {
            if (_onQrCodeButtonClicked)
                return;

            _onQrCodeButtonClicked = true;

            try
            {
                await QrCode.CallScanPage(CallScanPage);
            }
            catch (Exception exception)
            {
                LogCrash(exception, $"{nameof(ConfigPage)}/{nameof(ScanPage)}");
            }

            _onQrCodeButtonClicked = false;
        }

        /// <summary>
        /// Pushes a ScanPage whose callback receives the scanned text. BeginInvokeOnMainThread runs
        /// the callback body on the UI thread, which the navigation, alert and entry-text updates
        /// need. The scan page is popped before anything else, so every alert below shows over this
        /// settings page.
        /// </summary>
        private async Task CallScanPage()
        {
            var scanPage = new ScanPage(key =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();

                    // A null, empty or whitespace-only scan skips configuration and shows a
                    // generic failure alert with no title.
                    if (!string.IsNullOrWhiteSpace(key))
                    {
                        try
                        {
                            await _deviceActionService
                                  .ShowLoadingAsync(AppResources.GetConnAndTestConnectivity, false, false);

                            // The scan is split on the literal "|mp|": "h|mp|k" gives host "h" and
                            // contract key "k", and "h|mp|k|mp|7" also gives subscription id "7";
                            // any segments after the third are ignored. Text with no separator
                            // yields one element, so indexing [1] throws IndexOutOfRangeException,
                            // which the catch below turns into the failure alerts.
                            var contractKeySplitted = key.Split(new[] { "|mp|" }, StringSplitOptions.None);
                            var hostUrl = contractKeySplitted[0];
                            var contractKey = contractKeySplitted[1];
                            // Stays null for two-part keys and is stored as null in that case.
                            string idAssinatura = null;

                            // Verifica se na leitura do qrCode foi enviada o "IdAssinatura"
                            // Contratos novos/atuais seguem o padrão
                            if (contractKeySplitted.Length > 2)
                            {
                                idAssinatura = contractKeySplitted[2];
                            }

                            // The connection string is fetched before any setting is written, so a
                            // failed lookup leaves the previously stored contract key,
                            // subscription id and host untouched.
                            var connectionStringResult = await _configService.GetConnectionString(contractKey);

                            if (!connectionStringResult)
                            {
                                // Loading is hidden before the alert. Otherwise the overlay would
                                // stay up over the alert.
                                await _deviceActionService.HideLoadingAsync();
                                await DisplayAlert(AppResources.ConfigTitle,
                                        AppResources.ConfigFailedGetConnection, AppResources.Ok);
                                return;
                            }

                            // The three values are stored before the connectivity test runs, so
                            // they stay saved and the entry shows the configured text whatever the
                            // test returns.
                            EntryHost.Text = AppResources.Configurado;

                            _settings.AddOrUpdateValue("Setttings_ContractKey", contractKey);
                            _settings.AddOrUpdateValue("Setttings_IdAssinatura", idAssinatura);
                            _settings.AddOrUpdateValue("Setttings_Host", hostUrl);

                            // Loading is hidden only after the test, so the overlay covers both
                            // the lookup and the test; on success a long toast is shown and
                            // SincronizePage is opened with true.
                            var testConnectivityResult = await _apiService.TestServerConnectivity();

                            await _deviceActionService.HideLoadingAsync();

                            if (testConnectivityResult)
                            {
                                _deviceActionService.Toast(AppResources.ConnectivityCompleted, longDuration: true);
                                await App.NavigatePushAsync(new SincronizePage(true));
                            }
                            else
                            {
                                await DisplayAlert(AppResources.ConfigTitle, AppResources.SemConexao,
                                    AppResources.Ok);
                            }
                        }
                        catch (Exception exception)
                        {
                            // The catch logs under the current method's name, hides the loading
                            // overlay in case it is still up, then shows two alerts in turn: a
                            // generic failure text, then the exception message itself.
                            LogCrash(exception, MethodBase.GetCurrentMethod().Name);
                            await _deviceActionService.HideLoadingAsync();
                            await DisplayAlert(AppResources.ConfigTitle, AppResources.ConfigFailed, AppResources.Ok);
                            await DisplayAlert(AppResources.ConfigTitle, exception.Message, AppResources.Ok);
                        }


                    }
                    else
                    {
                        await DisplayAlert(null, AppResources.ConfigFailed, AppResources.Ok);
                    }
                });
            });

            // Awaiting PushAsync waits only for the navigation; the callback above runs later,
            // whenever ScanPage invokes it with a result.
            await Navigation.PushAsync(scanPage);
        }

        /// <summary>
        /// Tests connectivity only when both the contract key and the host are stored as non-empty
        /// strings; with either missing, the page shows the configuration-needed alert and no
        /// loading overlay appears.
        /// </summary>
        private async void OnTestButtonClicked(object sender, EventArgs e)
        {
            if (_onTestButtonClicked)
                return;
            
            _onTestButtonClicked = true;

            try
            {
                if (!string.IsNullOrEmpty(_settings.GetValueOrDefault("Setttings_ContractKey", (string)null))
                 &&!string.IsNullOrEmpty(_settings.GetValueOrDefault("Setttings_Host", (string)null)))
                {
                    await _deviceActionService.ShowLoadingAsync(AppResources.TestConnectivity, false, false);

                    var testConnectivityResult = false;

                    if (!string.IsNullOrEmpty(_settings.GetValueOrDefault("Setttings_ContractKey", (string)null))
                     &&!string.IsNullOrEmpty(_settings.GetValueOrDefault("Setttings_Host", (string)null)))
                    {
                        testConnectivityResult = await _apiService.TestServerConnectivity();
                    }

                    // Loading is hidden before the toast or alert, so the overlay is never left
                    // over the result.
                    await _deviceActionService.HideLoadingAsync();

                    if (testConnectivityResult)
                    {
                        _deviceActionService.Toast(AppResources.ConnectivityCompleted, longDuration: true);
                    }
                    else
                    {
                        await DisplayAlert(AppResources.ConfigTitle, AppResources.SemConexao, AppResources.Ok);
                    }
                }
                else
                {
                    await DisplayAlert(AppResources.ConfigTitle, AppResources.NecessarioRealizarConfiguracao, AppResources.Ok);
                }
            }
            catch (Exception exception)
            {
                // On an exception the page logs it, hides the loading overlay and shows the
                // connection-failure alert. The guard is cleared after the catch, so a failed test
                // does not leave the button dead.
                LogCrash(exception, MethodBase.GetCurrentMethod().Name);
                await _deviceActionService.HideLoadingAsync();
                await DisplayAlert(AppResources.ConfigTitle, AppResources.FalhaConexao, AppResources.Ok);
            }

            _onTestButtonClicked = false;
        }

        /// <summary>
        /// Implements ICrash by forwarding to Crash.Log with the runtime type name, "ConfigPage"
        /// here, as category and the caller's text as subcategory.
        /// </summary>
        public void LogCrash(Exception e, string subCategory)
        {
            Crash.Log(e, GetType().Name, subCategory);
        }
    }
}
