/*
 * Lets a user sign in with email and password, then stores the employee's identity and company
 * data in the auth service and opens the home page. The constructor resolves its services and
 * builds the form in code. OnAppearing first redirects to configuration, or to a sync page when
 * the last sync is too old. A click runs validation, then Authenticate, then Login, and two flags
 * stop a second tap from starting a parallel attempt while the first is still awaiting. Failures
 * during authentication or the company lookup go to LogCrash, tagged with this page's type name.
 */
using System;
using System.Threading.Tasks;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEVIA.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage, ICrash
    {
        private readonly IDeviceActionService _deviceActionService;
        private readonly string _email;
        private readonly IFuncionarioService _funcionarioService;
        private readonly IEmpresaService _empresaService;
        private readonly IAuthService _authService;
        private readonly ISettings _settings;
        private ISyncService _syncService;

        /// <summary>
        /// Set while a click is being handled, so a tap that arrives before the awaited
        /// authentication finishes is ignored.
        /// </summary>
        private bool _onLoginButtonClicked;
        /// <summary>
        /// Set while Login runs, so a second call cannot write the auth service or navigate twice.
        /// </summary>
        private bool _login;

        public Entry EntryPassword { get; set; }
        public Entry EntryEmail { get; set; }
        public Label LabelPassword { get; set; }
        public Label LabelEmail { get; set; }
        public Button ButtonLogin { get; set; }
        public Button ButtonQrCode { get; set; }

        /// <summary>
        /// The Content assigned at the end of the constructor replaces any content set by
        /// InitializeComponent.
        /// </summary>
        public LoginPage(string email = null)
        {
            _email = email;
            _authService = Resolver.Resolve<IAuthService>();
            _settings = Resolver.Resolve<ISettings>();
            _funcionarioService = Resolver.Resolve<IFuncionarioService>();
            _empresaService = Resolver.Resolve<IEmpresaService>();
            _deviceActionService = Resolver.Resolve<IDeviceActionService>();
            _syncService = Resolver.Resolve<ISyncService>();

            InitializeComponent();

            Title = AppResources.TitleLogin;

            LabelEmail = new Label {Text = AppResources.LabelEmail, FontSize = 16};
            LabelPassword = new Label {Text = AppResources.LabelPassword, FontSize = 16};

            EntryEmail = new Entry
            {
                Placeholder = AppResources.PlaceHolderEmail,
                Keyboard = Keyboard.Email,
                FontSize = 16
            };

            EntryPassword = new Entry
            {
                Placeholder = AppResources.PlaceHolderPassword,
                Keyboard = Keyboard.Default,
                FontSize = 16,
                IsPassword = true
            };
            ButtonLogin = new Button {Text = AppResources.LoginTitle};
            ButtonLogin.Clicked += OnLoginButtonClicked;

            ButtonQrCode = new ExtendedButton {Text = FontAwesome.Qrcode, FontFamily = "FontAwesome", FontSize = 30};

            // The login button sits in the star-width column of a two-column grid, so it takes the
            // row width left over by the auto-sized second column.
            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(15, 20),
                    Children =
                    {
                        LabelEmail,
                        EntryEmail,
                        LabelPassword,
                        EntryPassword,
                        new Grid
                        {
                            RowDefinitions = {new RowDefinition {Height = GridLength.Auto}},
                            ColumnDefinitions =
                            {
                                new ColumnDefinition {Width = GridLength.Star},
                                new ColumnDefinition {Width = GridLength.Auto}
                            },
                            Children =
                            {
                                {
                                    ButtonLogin,
                                    0,
                                    0
                                }
                            }
                        }
                    }
                }
            };
        }

        protected override async void OnAppearing()
        {
            // An unconfigured app is sent to ConfigPage, and the sync age is not checked.
            if (!Utilities.Helpers.Settings.Configurado)
            {
                Device.BeginInvokeOnMainThread(async () => { await App.MenuNavigateNewPage(new ConfigPage()); });
            }
            else
            {
                // A missing LastSynced falls back to the 1970 default, so it always opens the sync
                // page. Otherwise a sync from 8 days ago gives a deadline 1 day in the past and
                // pushes SincronizePage, while a sync from 3 days ago does not.
                if (_syncService.LastSynced.GetValueOrDefault(new DateTime(1970, 1, 1)).AddDays(7) <=
                    DateTime.UtcNow)
                    await App.NavigatePushAsync(new SincronizePage(false)
                    {
                        BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor)
                    });
            }

            base.OnAppearing();
        }

        private async void OnLoginButtonClicked(object sender, EventArgs e)
        {
            if (_onLoginButtonClicked) return;
            _onLoginButtonClicked = true;

            if (!string.IsNullOrEmpty(EntryEmail.Text))
            {
                if (!string.IsNullOrEmpty(EntryPassword.Text))
                {
                    Funcionario func;
                    try
                    {
                        func =
                            await _funcionarioService.Authenticate(EntryEmail.Text.Trim().ToLower(),
                                SHA1Crypto.GenerateHash(EntryPassword.Text));
                    }
                    catch (Exception ex)
                    {
                        LogCrash(ex, "Autenticando login");
                        // The flag is cleared here because this path returns before reaching the
                        // reset at the end of the method.
                        _onLoginButtonClicked = false;
                        await DisplayAlert(AppResources.LoginTitle, AppResources.FalhaAoEntrar, AppResources.Ok);
                        return;
                    }

                    // A null result is treated as a failed sign-in, and the password is cleared so
                    // the user types it again.
                    if (func != null)
                    {
                        await Login(func);
                    }
                    else
                    {
                        EntryPassword.Text = string.Empty;
                        await DisplayAlert(AppResources.LoginTitle, AppResources.FalhaAoEntrar, AppResources.Ok);
                    }
                }
                else
                {
                    // An empty password shows a toast instead of an alert, and no call to
                    // Authenticate is made.
                    _deviceActionService.Toast(AppResources.InformeSenha, false);
                    EntryPassword.Text = string.Empty;
                }
            }
            else
            {
                _deviceActionService.Toast(AppResources.InformeEmail, false);
                EntryPassword.Text = string.Empty;
            }

            // Every path that does not throw ends here, so a later tap can start a new attempt.
            _onLoginButtonClicked = false;
        }

        private async Task Login(Funcionario func)
        {
            if (_login)
                return;
            _login = true;

            // The identity fields are written before the company lookup, so they are set even if
            // that lookup fails.
            _authService.UserEmail = func.Email;
            _authService.UserName = func.Nome;
            _authService.UserId = func.Id.ToString();

            _authService.EmpresaId = func.Empresa.ToString();
            try
            {
                // If the lookup throws, the error is logged and sign-in still continues, with
                // EmpresaCNPJ and EmpresaNome keeping the values they held before.
                var empresa = await _empresaService.GetByIdAsync(func.Empresa);

                _authService.EmpresaCNPJ = empresa.CNPJ;
                _authService.EmpresaNome = empresa.Nome;
            }
            catch (Exception ex)
            {
                LogCrash(ex, "Carregando dados login");
            }


            _deviceActionService.Toast(AppResources.LoginSucceded, false);

            // The menu is refreshed before navigating, so it reflects the user just stored.
            App.RefreshMenuPage();

            await App.MenuNavigateNewPage(new HomePage());

            _login = false;
        }

        /// <summary>
        /// Implements ICrash by forwarding to Crash.Log with the runtime type name as the category.
        /// </summary>
        public void LogCrash(Exception e, string subCategory)
        {
            Utilities.Helpers.Crash.Log(e, GetType().Name, subCategory);
        }
    }
}
