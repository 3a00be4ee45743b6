/*
 * Builds the app's side menu in code: a header with an icon and the signed-in user's name, a list
 * of menu entries, and a version footer. The constructor resolves its services, builds the entries
 * and drops those that fail their visibility or permission check. It then binds the list to the
 * entries through BindingContext = this. Tapping a row runs that entry's OnTapped handler, and
 * most handlers check configuration and login before navigating through static App helpers.
 * Several choices, such as which color property a row binds and whether the header shows, are
 * fixed from the auth state read once at construction.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Menu = FENLEVIA.App.Models.Menu;

namespace FENLEVIA.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage, ICrash
    {
        /// <summary>
        /// Filled from Resolver in the constructor and fixed for the page's lifetime.
        /// </summary>
        private readonly IAuthService _authService;
        private readonly IDeviceActionService _deviceActionService;
        private readonly ISettings _settings;
        private readonly IPlanejamentoService _planejamentoService;
        private readonly IFuncionarioService _funcionarioService;
        private readonly IAppInfoService _appInfoService;

        private Label FuncionarioLogado { get; set; }
        private ExtendedTextCell Sair { get; set; }
        private FFImageLoading.Forms.CachedImage CachedImage { get; set; }
        public StackLayout LogadoStackLayout { get; set; }
        public StackLayout VersionStackLayout { get; set; }
        private ListView ListView { get; set; }
        /// <summary>
        /// Getter-only and bound by name as the ListView's ItemsSource. It is a plain List, so
        /// entries added or removed after binding do not show in the list.
        /// </summary>
        public List<Menu> Items { get; }

        public MenuPage()
        {
            InitializeComponent();

            BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor);

            Title = AppResources.Menu;
            _planejamentoService = Resolver.Resolve<IPlanejamentoService>();
            _funcionarioService = Resolver.Resolve<IFuncionarioService>();
            _settings = Resolver.Resolve<ISettings>();
            _authService = Resolver.Resolve<IAuthService>();
            _deviceActionService = Resolver.Resolve<IDeviceActionService>();
            _appInfoService = Resolver.Resolve<IAppInfoService>();

            // Blocks the constructor until the asynchronous check finishes. Its result decides,
            // once, whether the in-progress entry is hidden through ForceHide.
            var isEditandoAtividade = AtividadeLancamento.CheckOnGoingAtividadeLancamento().Result;

            // Entries appear in this order. The second Menu constructor argument is true for every
            // entry but the fourth. For that entry it is true only when the user is signed in and
            // the permission check, also awaited synchronously, returns true.
            Items = new List<Menu>
            {
                new Menu(_authService, true)
                {
                    ImageText = FontAwesome.Home,
                    ImageFontSize = 20,
                    ImageFont = "FontAwesome",
                    Text = AppResources.MenuHome,
                    TextFontSize = 16,
                    TextColor = Color.FromHex(Constants.Color.Black),
                    TextColorLogged = Color.FromHex(Constants.Color.Black),
                    OnTapped = Inicio_Tapped,
                    ShowOnlyLogged = false,
                },

                new Menu(_authService, true)
                {
                   ImageText = FontAwesome.Wrench,
                    ImageFontSize = 20,
                    ImageFont = "FontAwesome",
                    Text = AppResources.LancamentoAndamento,
                    TextFontSize = 16,
                    TextColor = Color.Blue,
                    TextColorLogged = Color.Blue,
                    OnTapped = AtividadeAndamento_Tapped,
                    ShowOnlyLogged = true,
                    ForceHide = !isEditandoAtividade,
                },

                new Menu(_authService, true)
                {
                    ImageText = FontAwesome.List,
                    ImageFontSize = 20,
                    ImageFont = "FontAwesome",
                    Text = AppResources.MenuListaLancamentos,
                    TextFontSize = 16,
                    TextColor = Color.FromHex(Constants.Color.Black),
                    TextColorLogged = Color.FromHex(Constants.Color.Black),
                    OnTapped = LancamentosRealizados_Tapped,
                    ShowOnlyLogged = true,
                },

                new Menu(_authService, _authService.IsAuthenticated && PermissaoSistema.FuncionarioHasPermissionAsync(AppResources.mnuPlantiPlanejamento_Lancar).Result)
                {
                    ImageText = FontAwesome.List,
                    ImageFontSize = 20,
                    ImageFont = "FontAwesome",
                    Text = AppResources.LancamentosPlanejamentosRealizados,
                    TextFontSize = 16,
                    TextColor = Color.FromHex(Constants.Color.Black),
                    TextColorLogged = Color.FromHex(Constants.Color.Black),
                    OnTapped = LancamentosPlanejamentosRealizados_Tapped,
                    ShowOnlyLogged = true,
                },

                new Menu(_authService, true)
                {
                    ImageText = FontAwesome.Sync,
                    ImageFontSize = 20,
                    ImageFont = "FontAwesome",
                    Text = AppResources.MenuSincronizacao,
                    TextFontSize = 16,
                    TextColor = Color.FromHex(Constants.Color.Black),
                    TextColorLogged = Color.FromHex(Constants.Color.Black),
                    OnTapped = Sincronizacao_Tapped,
                    ShowOnlyLogged = false,
                },
                new Menu(_authService, true)
                {
                    ImageText = FontAwesome.Cogs,
                    ImageFontSize = 20,
                    ImageFont = "FontAwesome",
                    Text = AppResources.MenuConfiguracao,
                    TextFontSize = 16,
                    TextColor = Color.FromHex(Constants.Color.Black),
                    TextColorLogged = Color.FromHex(Constants.Color.Black),
                    OnTapped = Configuracao_Tapped,
                    ShowOnlyLogged = false,
                },
                new Menu(_authService, true)
                {
                    ImageText = FontAwesome.SignOutAlt,
                    ImageFontSize = 20,
                    ImageFont = "FontAwesome",
                    Text = AppResources.MenuSair,
                    TextFontSize = 16,
                    TextColor = Color.FromHex(Constants.Color.Black),
                    TextColorLogged = Color.Red,
                    OnTapped = Sair_Tapped,
                    ShowOnlyLogged = true,
                }
            };

            // Entries whose IsVisible or HasPermission is false are dropped here. This runs before
            // BindingContext is set below, because the list is not observable and later removals
            // would not reach the view.
            Items.RemoveAll(i => !i.IsVisible || !i.HasPermission);

            Sair = new ExtendedTextCell()
            {
                Text = AppResources.MenuSair,
                TextColor = _authService.IsAuthenticated ? Color.Red : Color.LightGray,
                IsEnabled = _authService.IsAuthenticated
            };

            var menuList = new ListView
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor),
                SeparatorVisibility = SeparatorVisibility.Default,
                ItemTemplate = new DataTemplate(() =>
                {
                    // The icon label takes its glyph, font and size from the entry. The color
                    // binding path is picked here, once, from the current auth state:
                    // TextColorLogged when signed in, TextColor otherwise. That choice is why the
                    // logout entry shows red only for a signed-in user.
                    ExtendedLabel labelImage = new ExtendedLabel();
                    labelImage.SetBinding(Label.TextProperty, nameof(Menu.ImageText));
                    labelImage.SetBinding(Label.FontFamilyProperty, nameof(Menu.ImageFont));
                    labelImage.SetBinding(Label.FontSizeProperty, nameof(Menu.ImageFontSize));
                    labelImage.SetBinding(Label.TextColorProperty, _authService.IsAuthenticated ? nameof(Menu.TextColorLogged) : nameof(Menu.TextColor));
                    labelImage.SetBinding(IsVisibleProperty, nameof(Menu.IsVisible));

                    Label labelText = new Label
                    {
                        FontSize = 13,
                        TextColor = Color.FromHex(Constants.Color.Black),
                        Margin = new Thickness(20, 0, 0, 0),
                    };
                    labelText.SetBinding(Label.TextProperty, nameof(Menu.Text));
                    labelText.SetBinding(Label.FontSizeProperty, nameof(Menu.TextFontSize));
                    // This binding overrides the black default set above and makes the same
                    // auth-based choice of color property as the icon label.
                    labelText.SetBinding(Label.TextColorProperty, _authService.IsAuthenticated ? nameof(Menu.TextColorLogged) : nameof(Menu.TextColor));
                    labelText.SetBinding(IsVisibleProperty, nameof(Menu.IsVisible));

                    // The icon column sizes to its content and the text column takes the remaining
                    // width.
                    var grd = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto)},
                            new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                        },
                        Margin = new Thickness(15, 5, 0, 5),
                        Padding = new Thickness(0, 5)
                    };
                    grd.Children.Add(labelImage, 0, 0);
                    grd.Children.Add(labelText, 1, 0);

                    return new ExtendedViewCell
                    {
                        View = grd,
                        BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor),
                    };
                })
            };

            ListView = menuList;
            // The path names the Items property and resolves only once BindingContext is set to
            // this page a few lines down.
            ListView.SetBinding(ListView.ItemsSourceProperty, nameof(Items));
            // Runs the tapped entry's handler with the ListView as sender. It reads SelectedItem
            // rather than the event's item, and the ?. skips entries with no handler.
            ListView.ItemTapped += (sender, args) => ((Menu)((ListView)sender).SelectedItem).OnTapped?.Invoke(sender, args);

            BindingContext = this;

            // The header avatar is a 40 by 40 icon, downsampled to that size and rounded by the
            // transformation. CacheType.All keeps it in both the memory and disk caches.
            var cachedImage1 = new FFImageLoading.Forms.CachedImage
            {
                Source = "icon.png",
                HeightRequest = 40,
                WidthRequest = 40,
                CacheType = FFImageLoading.Cache.CacheType.All,
                DownsampleToViewSize = true,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFill,
                Transformations = new List<FFImageLoading.Work.ITransformation>
                {
                    new FFImageLoading.Transformations.RoundedTransformation(30)
                },
            };

            CachedImage = cachedImage1;

            // The name is read once from UserName, so a later login does not update it on this
            // instance.
            var label1 = new Label
            {
                FontSize = 16,
                Text = $"{_authService.UserName}",
                TextColor = Color.FromHex(Constants.Color.White),
            };
            label1.VerticalOptions = LayoutOptions.End;

            FuncionarioLogado = label1;

            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                },
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            grid.Children.Add(CachedImage, 0, 0);
            grid.Children.Add(FuncionarioLogado, 0, 1);

            // The whole header is shown only if the user was signed in when the page was built.
            var stackLayout = new StackLayout
            {
                Children = { grid },
                IsVisible = _authService.IsAuthenticated,
                BackgroundColor = Color.FromHex(Constants.Color.Primary),
                Padding = new Thickness(15, 20, 0, 15),
            };


            LogadoStackLayout = stackLayout;

            // The footer with the app version is pushed to the bottom by VerticalOptions.End.
            var label2 = new Label
            {
                FontSize = 10,
                Text = $"{AppResources.Version}: {_appInfoService.Version}",
            };
            var stackLayout2 = new StackLayout { Children = { label2 } };
            stackLayout2.VerticalOptions = LayoutOptions.End;
            stackLayout2.BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor);
            stackLayout2.Padding = new Thickness(15, 20, 0, 15);
            VersionStackLayout = stackLayout2;

            // The vertical order is header, menu list, then version footer.
            var pageWrapper = new StackLayout
            {
                Children = { LogadoStackLayout, ListView, VersionStackLayout },
                BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor)
            };


            Content = pageWrapper;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Returns true when the app is already configured. Otherwise it pushes the configuration
        /// page and returns false, and the calling handler stops, so an unconfigured tap leads to
        /// setup instead of its target.
        /// </summary>
        private async Task<bool> ForceConfigPage()
        {
            if (Settings.Configurado)
                return true;

            await App.NavigatePushAsync(new ConfigPage());
            return false;
        }

        /// <summary>
        /// Follows the same pattern for login: returns true when signed in, otherwise pushes a
        /// LoginPage built with null and returns false.
        /// </summary>
        private async Task<bool> ForceLoginPage()
        {
            if (_authService.IsAuthenticated)
                return true;

            await App.NavigatePushAsync(new LoginPage(null));

            return false;
        }

        private bool _planejamentos_Tapped = false;
        private async void Planejamentos_Tapped(object sender, EventArgs e)
        {
            if (!await ForceConfigPage())
                return;

            if (!await ForceLoginPage())
                return;

            if (_planejamentos_Tapped)
                return;

            _planejamentos_Tapped = true;

            try
            {
                await Utilities.Helpers.List.CallPlanejamentoListAsync(_planejamentoService, _deviceActionService, _settings, null, true);
            }
            catch (Exception ex)
            {
                LogCrash(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

            _planejamentos_Tapped = false;
        }

        /// <summary>
        /// Set while this handler's list call is pending so that repeat taps are ignored. Each
        /// entry handler below has its own flag of this kind.
        /// </summary>
        private bool _lancamentosRealizados_Tapped = false;
        /// <summary>
        /// Checks configuration first, then login, then the re-entry flag. Only a tap that passes
        /// all three sets the flag, and the flag is cleared once the list call completes.
        /// </summary>
        private async void LancamentosRealizados_Tapped(object sender, EventArgs e)
        {
            if (!await ForceConfigPage())
                return;

            if (!await ForceLoginPage())
                return;

            if (_lancamentosRealizados_Tapped)
                return;

            _lancamentosRealizados_Tapped = true;
            await Utilities.Helpers.List.CallAtividadesListAsync(Resolver.Resolve<IAtividadeLancamentoService>(), _deviceActionService, _settings, false, false);
            _lancamentosRealizados_Tapped = false;
        }

        private bool _lancamentosPlanejamentosRealizados_Tapped = false;
        /// <summary>
        /// Follows the same flow as LancamentosRealizados_Tapped, but passes true instead of false
        /// as the fourth argument to CallAtividadesListAsync. Its entry is the one built with the
        /// permission check in the constructor.
        /// </summary>
        private async void LancamentosPlanejamentosRealizados_Tapped(object sender, EventArgs e)
        {
            if (!await ForceConfigPage())
                return;

            if (!await ForceLoginPage())
                return;

            if (_lancamentosPlanejamentosRealizados_Tapped)
                return;

            _lancamentosPlanejamentosRealizados_Tapped = true;
            await Utilities.Helpers.List.CallAtividadesListAsync(Resolver.Resolve<IAtividadeLancamentoService>(), _deviceActionService, _settings, true, false);
            _lancamentosPlanejamentosRealizados_Tapped = false;
        }

        private bool _test_Tapped = false;
        private async void Test_Tapped(object sender, EventArgs e)
        {
            if (_test_Tapped)
                return;

            _test_Tapped = true;

            await App.MenuNavigateNewPage(new SincronizacaoLancamentoPage("0"));

            _test_Tapped = false;
        }

        private bool _sair_Tapped = false;
        private async void Sair_Tapped(object sender, EventArgs e)
        {
            if (_sair_Tapped)
                return;

            _sair_Tapped = true;

            if (!_authService.IsAuthenticated)
                return;

            // IsAuthenticated is checked again after LogOut. The toast, the page refreshes and the
            // navigation to login happen only when the user is actually signed out.
            _authService.LogOut(null);

            if (!_authService.IsAuthenticated)
            {
                _deviceActionService.Toast(AppResources.LogoutSucceded, false);

                // Menu and home are refreshed before the login page opens. This page's entries,
                // colors and header were all fixed from the auth state at construction.
                App.RefreshMenuPage();
                App.RefreshHomePage();

                await App.MenuNavigateNewPage(new LoginPage(null));
            }

            _sair_Tapped = false;
        }

        private bool _configuracao_Tapped = false;
        /// <summary>
        /// Has no configuration or login check, so the settings page opens even when the app is
        /// unconfigured or nobody is signed in.
        /// </summary>
        private async void Configuracao_Tapped(object sender, EventArgs e)
        {
            if (_configuracao_Tapped)
                return;

            _configuracao_Tapped = true;

            await App.NavigatePushAsync(new ConfigPage());

            _configuracao_Tapped = false;
        }

        private bool _sincronizacao_Tapped = false;
        /// <summary>
        /// Checks configuration but not login, so synchronization can be opened while signed out.
        /// </summary>
        private async void Sincronizacao_Tapped(object sender, EventArgs e)
        {
            if (!await ForceConfigPage())
                return;

            if (_sincronizacao_Tapped)
                return;

            _sincronizacao_Tapped = true;

            await App.NavigatePushAsync(new SincronizePage(false));

            _sincronizacao_Tapped = false;
        }

        private bool _inicio_Tapped = false;
        private async void Inicio_Tapped(object sender, EventArgs e)
        {
            if (!await ForceConfigPage())
                return;

            if (!await ForceLoginPage())
                return;

            if (_inicio_Tapped)
                return;

            _inicio_Tapped = true;

            // Navigation is skipped when the current page's title equals AppResources.LanveVik. In
            // that case a home tap does nothing.
            if (App.NavigationPage.CurrentPage.Title != AppResources.LanveVik)
            {
                // Home is refreshed before a new HomePage is opened through the menu navigation
                // helper.
                App.RefreshHomePage();
                await App.MenuNavigateNewPage(new HomePage());
            }

            _inicio_Tapped = false;
        }

        private bool _atividadeAndamento_Tapped = false;
        /// <summary>
        /// Opens the carousel page for an ongoing activity launch after both checks. Its entry was
        /// hidden through ForceHide when no launch was in progress at construction.
        /// </summary>
        private async void AtividadeAndamento_Tapped(object sender, EventArgs e)
        {
            if (!await ForceConfigPage())
                return;

            if (!await ForceLoginPage())
                return;

            if (_atividadeAndamento_Tapped)
                return;

            _atividadeAndamento_Tapped = true;

            await App.MenuNavigateNewPage(new LancamentoAtividadeCarouselPage(null, false, false, false));

            _atividadeAndamento_Tapped = false;
        }

        /// <summary>
        /// Logs the exception to Crash under this class's name, with the subCategory the caller
        /// passes.
        /// </summary>
        public void LogCrash(Exception e, string subCategory)
        {
            Crash.Log(e, GetType().Name, subCategory);
        }
    }
}
