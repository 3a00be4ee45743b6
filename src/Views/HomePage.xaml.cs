/*
 * Builds the home menu page as a stack of tappable tiles. Each tile is a framed two-column grid
 * with an icon glyph on the left and a caption on the right. The constructor creates every tile,
 * then CreateGrids chooses one of two layouts. An unauthenticated user gets login, sync and
 * settings tiles. An authenticated user gets a permission-filtered list of work tiles plus a
 * QR-code toolbar button. Each tap handler guards itself with its own boolean flag so repeated
 * taps during a navigation are ignored. OnAppearing can redirect once to the settings or sync
 * page, and a QR scan routes either to NavigateExpedicaoPage or to an activity entry carousel.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEVIA.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : Controls.ExtendedContentPage, Abstractions.Services.ICrash
    {
        #region Constructors

        /// <summary>
        /// Resolves the services and builds every tile control before CreateGrids runs. Both
        /// layouts pick from these same instances, so CreateGrids must stay last: it reads the
        /// Frame, Label and Grid properties assigned here.
        /// </summary>
        public HomePage() : base(true)
        {
            InitializeComponent();

            // Services come from Resolver rather than constructor parameters, so the page keeps a
            // parameterless constructor apart from the base(true) call.
            _planejamentoService = Resolver.Resolve<Abstractions.Services.IPlanejamentoService>();
            _settings = Resolver.Resolve<ISettings>();
            _loteService = Resolver.Resolve<Abstractions.Services.ILoteService>();
            _deviceActionService = Resolver.Resolve<Abstractions.Services.IDeviceActionService>();
            _syncService = Resolver.Resolve<Abstractions.Services.ISyncService>();
            _authService = Resolver.Resolve<Abstractions.Services.IAuthService>();
            _funcionarioService = Resolver.Resolve<Abstractions.Services.IFuncionarioService>();
            _ordemProducaoService = Resolver.Resolve<Abstractions.Services.IOrdemProducaoService>();

            // Created once and reused. CreateGrids adds it to ToolbarItems only on the
            // authenticated path, and only when it is not already there.
            QrCodeNavButton = new ToolbarItem
            {
                Text = "QRCode",
                Icon = "ic_qrcode_white_36dp.png",
                Order = ToolbarItemOrder.Primary
            };

            Title = AppResources.MasterPlanti;

            // Every icon tile follows the same recipe: a FontAwesome glyph string as Text, the
            // "FontAwesome" font family so the string renders as an icon, size 40 and a white
            // background. Only the glyph changes between tiles. Both entry-list tiles use List,
            // and both planning tiles use Calendar.
            ButtonLancamentoAtividade = new ExtendedLabel
            {
                Text = FontAwesome.Wrench,
                FontFamily = "FontAwesome",
                FontSize = 40,
                BackgroundColor = Color.FromHex(Constants.Color.White)
            };

            ButtonLancamentoPlanejamento = new ExtendedLabel
            {
                Text = FontAwesome.Calendar,
                FontFamily = "FontAwesome",
                FontSize = 40,
                BackgroundColor = Color.FromHex(Constants.Color.White)
            };

            ButtonLancamentosRealizados = new ExtendedLabel
            {
                Text = FontAwesome.List,
                FontFamily = "FontAwesome",
                FontSize = 40,
                BackgroundColor = Color.FromHex(Constants.Color.White)
            };

            ButtonLancamentosPlanejamentosRealizados = new ExtendedLabel
            {
                Text = FontAwesome.List,
                FontFamily = "FontAwesome",
                FontSize = 40,
                BackgroundColor = Color.FromHex(Constants.Color.White)
            };

            ButtonListaPlanejamentos = new ExtendedLabel
            {
                Text = FontAwesome.Calendar,
                FontFamily = "FontAwesome",
                FontSize = 40,
                BackgroundColor = Color.FromHex(Constants.Color.White)
            };

            ButtonListaLotes = new ExtendedLabel
            {
                Text = FontAwesome.Leaf,
                FontFamily = "FontAwesome",
                FontSize = 40,
                BackgroundColor = Color.FromHex(Constants.Color.White)
            };

            ButtonConfig = new ExtendedLabel
            {
                Text = FontAwesome.Cogs,
                FontFamily = "FontAwesome",
                FontSize = 40,
                BackgroundColor = Color.FromHex(Constants.Color.White)
            };

            ButtonSync = new ExtendedLabel
            {
                Text = FontAwesome.Sync,
                FontFamily = "FontAwesome",
                FontSize = 40,
                BackgroundColor = Color.FromHex(Constants.Color.White)
            };

            ButtonLogIn = new ExtendedLabel
            {
                Text = FontAwesome.SignInAlt,
                FontFamily = "FontAwesome",
                FontSize = 40,
                BackgroundColor = Color.FromHex(Constants.Color.White)
            };

            ButtonListaOrdemProducao = new ExtendedLabel
            {
                Text = FontAwesome.Handshake,
                FontFamily = "FontAwesome",
                FontSize = 40,
                BackgroundColor = Color.FromHex(Constants.Color.White)
            };

            // Captions centre their text vertically so it lines up with the size-40 glyph in the
            // neighbouring column of the same tile grid.
            LabelLancamentoAtividade = new ExtendedLabel
            {
                Text = AppResources.MenuLancamentoAtividade,
                VerticalTextAlignment = TextAlignment.Center
            };

            LabelLancamentoPlanejamento = new ExtendedLabel
            {
                Text = AppResources.MenuLancamentoPlanejamento,
                VerticalTextAlignment = TextAlignment.Center
            };

            LabelLancamentosRealizados = new ExtendedLabel
            {
                Text = AppResources.MenuListaLancamentos,
                VerticalTextAlignment = TextAlignment.Center
            };

            LabelLancamentosPlanejamentosRealizados = new ExtendedLabel
            {
                Text = AppResources.MenuListaLancamentosPlanejamentosRealiados,
                VerticalTextAlignment = TextAlignment.Center
            };

            LabelListaLotes = new ExtendedLabel
            {
                Text = AppResources.MenuListaLotes,
                VerticalTextAlignment = TextAlignment.Center
            };

            LabelListaPlanejamentos = new ExtendedLabel
            {
                Text = AppResources.MenuListaPlanejamentos,
                VerticalTextAlignment = TextAlignment.Center
            };

            LabelConfig = new ExtendedLabel
            {
                Text = AppResources.MenuConfiguracao,
                VerticalTextAlignment = TextAlignment.Center
            };

            LabelSync = new ExtendedLabel
            {
                Text = AppResources.MenuSincronizacao,
                VerticalTextAlignment = TextAlignment.Center

            };

            LabelLogin = new ExtendedLabel
            {
                Text = AppResources.MenuLogin,
                VerticalTextAlignment = TextAlignment.Center
            };

            LabelListaOrdemProducao = new ExtendedLabel
            {
                Text = AppResources.MenuOrdemProducao,
                VerticalTextAlignment = TextAlignment.Center
            };


            // Lançamento de Atividade
            Grid gridLancamentoAtividade = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        // The fixed 60-unit first column holds the glyph, and the star column
                        // gives the caption all the remaining width. Every tile grid below repeats
                        // this two-column shape, as does CreateButtonPlanejamentosPendentes.
                        Width = new GridLength(60)
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Children.Add takes (view, column, row): the glyph goes to column 0 and the caption
            // to column 1, both in row 0.
            gridLancamentoAtividade.Children.Add(ButtonLancamentoAtividade, 0, 0);
            gridLancamentoAtividade.Children.Add(LabelLancamentoAtividade, 1, 0);

            // The Frame is the tile itself. CreateGrids positions this Frame, not the inner grid,
            // and attaches the tile's tap recognizer to the Frame as well as to both labels.
            FrameLancamentoAtividade = new Frame
            {
                Content = gridLancamentoAtividade,
                BorderColor = Color.FromHex(Constants.Color.Black),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Lançamento de Planejamento
            Grid gridLancamentoPlanejamento = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(60)
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            gridLancamentoPlanejamento.Children.Add(ButtonLancamentoPlanejamento, 0, 0);
            gridLancamentoPlanejamento.Children.Add(LabelLancamentoPlanejamento, 1, 0);

            FrameLancamentoPlanejamento = new Frame
            {
                Content = gridLancamentoPlanejamento,
                BorderColor = Color.FromHex(Constants.Color.Black),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Lista de Lotes
            Grid gridListaLotes = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(60)
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            gridListaLotes.Children.Add(ButtonListaLotes, 0, 0);
            gridListaLotes.Children.Add(LabelListaLotes, 1, 0);

            FrameListaLotes = new Frame
            {
                Content = gridListaLotes,
                BorderColor = Color.FromHex(Constants.Color.Black),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };


            // Lista de Atividades
            Grid gridLancamentosRealizados = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(60)
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            gridLancamentosRealizados.Children.Add(ButtonLancamentosRealizados, 0, 0);
            gridLancamentosRealizados.Children.Add(LabelLancamentosRealizados, 1, 0);

            FrameLancamentosRealizados = new Frame
            {
                Content = gridLancamentosRealizados,
                BorderColor = Color.FromHex(Constants.Color.Black),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Lista de Atividades de Planejamento
            Grid gridLancamentosPlanejamentosRealizados = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(60)
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            gridLancamentosPlanejamentosRealizados.Children.Add(ButtonLancamentosPlanejamentosRealizados, 0, 0);
            gridLancamentosPlanejamentosRealizados.Children.Add(LabelLancamentosPlanejamentosRealizados, 1, 0);

            FrameLancamentosPlanejamentosRealizados = new Frame
            {
                Content = gridLancamentosPlanejamentosRealizados,
                BorderColor = Color.FromHex(Constants.Color.Black),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Lista de Planejamentos
            Grid gridListaPlanejamentos = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(60)
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            gridListaPlanejamentos.Children.Add(ButtonListaPlanejamentos, 0, 0);
            gridListaPlanejamentos.Children.Add(LabelListaPlanejamentos, 1, 0);

            FrameListaPlanejamentos = new Frame
            {
                Content = gridListaPlanejamentos,
                BorderColor = Color.FromHex(Constants.Color.Black),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Lista de Ordem de Produção
            Grid gridListaOrdemProducao = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(60)
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            gridListaOrdemProducao.Children.Add(ButtonListaOrdemProducao, 0, 0);
            gridListaOrdemProducao.Children.Add(LabelListaOrdemProducao, 1, 0);

            FrameListaOrdemProducao = new Frame
            {
                Content = gridListaOrdemProducao,
                BorderColor = Color.FromHex(Constants.Color.Black),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Holds the authenticated layout. CreateGrids clears it and places tiles in column 0
            // at consecutive row indexes starting from 0, so which tiles fill which rows depends
            // on the user's permissions.
            Grid = new Grid
            {
                Margin = new Thickness(5),
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition{Height = GridLength.Star},
                    new RowDefinition{Height = GridLength.Star},
                    new RowDefinition{Height = GridLength.Star},
                    new RowDefinition{Height = GridLength.Star}
                },
                Padding = new Thickness(0, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };

            // Config
            Grid gridConfig = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(60)
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            gridConfig.Children.Add(ButtonConfig, 0, 0);
            gridConfig.Children.Add(LabelConfig, 1, 0);

            FrameConfig = new Frame
            {
                Content = gridConfig,
                BorderColor = Color.FromHex(Constants.Color.Black),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Sync
            Grid gridSync = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(60)
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            gridSync.Children.Add(ButtonSync, 0, 0);
            gridSync.Children.Add(LabelSync, 1, 0);

            FrameSync = new Frame
            {
                Content = gridSync,
                BorderColor = Color.FromHex(Constants.Color.Black),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Log In
            Grid gridLogin = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(60)
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            gridLogin.Children.Add(ButtonLogIn, 0, 0);
            gridLogin.Children.Add(LabelLogin, 1, 0);

            FrameLogin = new Frame
            {
                Content = gridLogin,
                BorderColor = Color.FromHex(Constants.Color.Black),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Holds the unauthenticated layout: a single star column. CreateGrids puts the login,
            // sync and settings tiles into rows 0, 1 and 2 of it.
            GridNotLogged = new Grid
            {
                Margin = new Thickness(10, 10, 10, 20),
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = 100 },
                    new RowDefinition { Height = 100 }
                },
                Padding = new Thickness(0, 5)
            };

            // CreateGrids returns a Task that is not awaited here. On the unauthenticated path the
            // method contains no await, so the whole layout is in place before the constructor
            // returns. On the authenticated path it yields at its first permission check and
            // finishes building the page afterwards.
            try
            {
                CreateGrids();
            }
            catch (Exception e)
            {
                // Goes through LogCrash, so the entry is filed under the page's type name with the
                // constructor name as subcategory.
                LogCrash(e, nameof(HomePage));
            }
        }

        /// <summary>
        /// Picks one of two exclusive branches from _authService.IsAuthenticated. Unauthenticated:
        /// swap Content to a scroll view over GridNotLogged and wire three tiles. Authenticated:
        /// rebuild Grid from permissions, swap Content, add the QR toolbar button and wire the
        /// taps. Content is replaced in both cases, so any Content set by InitializeComponent is
        /// overwritten.
        /// </summary>
        private async Task CreateGrids()
        {
            if (!_authService.IsAuthenticated)
            {
                // The two grids are toggled together so that only the one about to become Content
                // is visible.
                GridNotLogged.IsVisible = true;
                Grid.IsVisible = false;
                Content = new ScrollView
                {
                    Content = GridNotLogged,
                    BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor),
                    VerticalOptions = LayoutOptions.StartAndExpand
                };

                // Each Add uses the current counter value and then increments it, so the tiles
                // land in rows 0, 1 and 2 in the order login, sync, settings.
                var auxTop = 0;

                GridNotLogged.Children.Add(FrameLogin, 0, auxTop++);
                GridNotLogged.Children.Add(FrameSync, 0, auxTop++);
                GridNotLogged.Children.Add(FrameConfig, 0, auxTop++);

                // One recognizer instance per tile is shared by the Frame, the glyph and the
                // caption, so a tap anywhere on the tile runs the same command.
                var tapGestureRecognizerConfig = new TapGestureRecognizer
                {
                    Command = new Command(ButtonConfig_Clicked)
                };

                FrameConfig.GestureRecognizers.Add(tapGestureRecognizerConfig);
                ButtonConfig.GestureRecognizers.Add(tapGestureRecognizerConfig);
                LabelConfig.GestureRecognizers.Add(tapGestureRecognizerConfig);

                var tapGestureRecognizerSync = new TapGestureRecognizer
                {
                    Command = new Command(ButtonSync_Clicked)
                };

                FrameSync.GestureRecognizers.Add(tapGestureRecognizerSync);
                ButtonSync.GestureRecognizers.Add(tapGestureRecognizerSync);
                LabelSync.GestureRecognizers.Add(tapGestureRecognizerSync);

                var tapGestureRecognizerLogin = new TapGestureRecognizer
                {
                    Command = new Command(ButtonLogIn_Clicked)
                };

                FrameLogin.GestureRecognizers.Add(tapGestureRecognizerLogin);
                ButtonLogIn.GestureRecognizers.Add(tapGestureRecognizerLogin);
                LabelLogin.GestureRecognizers.Add(tapGestureRecognizerLogin);

                // Returning here leaves the QR toolbar button off the page and skips every
                // authenticated tile and its tap wiring.
                return;
            }

            // Uses the same counter pattern as auxTop: rows are handed out in the order tiles are
            // added, so an omitted tile leaves no gap. Example: with no permission except
            // mnuPlantiPlanejamento, Lancamento Atividade is row 0, Lista Lotes row 1, Lancamentos
            // Realizados row 2 and Lista Planejamentos row 3.
            var auxTopLogged = 0;

            // Clearing first stops a repeated call from stacking a second copy of every tile into
            // Grid.
            Grid.Children.Clear();

            // The pending-plan tiles are built only for users with the execute permission. Both
            // lists are fetched here, and CreateButtonPlanejamentosPendentes returns null for an
            // empty list, so each tile appears only when it has plans. Overdue plans are placed
            // above today's.
            if (await Utilities.Helpers.PermissaoSistema.FuncionarioHasPermissionAsync(AppResources.mnuPlantiPlanejamento_Executar))
            {
                var framePlanejamentosBeforeToday = await CreateButtonPlanejamentosPendentes(false);
                var framePlanejamentosToday = await CreateButtonPlanejamentosPendentes(true);

                if (framePlanejamentosBeforeToday != null)
                    Grid.Children.Add(framePlanejamentosBeforeToday, 0, auxTopLogged++);

                if (framePlanejamentosToday != null)
                    Grid.Children.Add(framePlanejamentosToday, 0, auxTopLogged++);
            }

            // These three tiles are placed for every authenticated user, whatever their
            // permissions.
            Grid.Children.Add(FrameLancamentoAtividade, 0, auxTopLogged++);
            Grid.Children.Add(FrameListaLotes, 0, auxTopLogged++);
            Grid.Children.Add(FrameLancamentosRealizados, 0, auxTopLogged++);

            // Each permission key is checked once here to place its tile and again further down to
            // wire its tap. A tile appears and responds only when both checks agree, so the two
            // checks for the same key must be kept in step.
            if (await Utilities.Helpers.PermissaoSistema.FuncionarioHasPermissionAsync(AppResources.mnuPlanti_OrdemProducao_Edit))
                Grid.Children.Add(FrameListaOrdemProducao, 0, auxTopLogged++);

            if (await Utilities.Helpers.PermissaoSistema.FuncionarioHasPermissionAsync(AppResources.mnuPlantiPlanejamento))
                Grid.Children.Add(FrameListaPlanejamentos, 0, auxTopLogged++);

            if (await Utilities.Helpers.PermissaoSistema.FuncionarioHasPermissionAsync(AppResources.mnuPlantiPlanejamento_Lancar))
            {
                Grid.Children.Add(FrameLancamentoPlanejamento, 0, auxTopLogged++);
                Grid.Children.Add(FrameLancamentosPlanejamentosRealizados, 0, auxTopLogged++);
            }

            GridNotLogged.IsVisible = false;
            Grid.IsVisible = true;

            // This scroll view sets no VerticalOptions, unlike the unauthenticated one, which uses
            // StartAndExpand.
            Content = new ScrollView
            {
                Content = Grid,
                BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor)
            };

            // The reference comparison keeps the shared toolbar item from being added twice if
            // CreateGrids runs again.
            if (!ToolbarItems.Any(i => i == QrCodeNavButton))
            {
                ToolbarItems.Add(QrCodeNavButton);
            }

            Grid.IsVisible = true;

            // Wired unconditionally, matching the three tiles that are always placed above.
            var tapGestureRecognizerLancamentoAtividade = new TapGestureRecognizer
            {
                Command = new Command(ButtonLancamentoAtividade_Clicked)
            };

            FrameLancamentoAtividade.GestureRecognizers.Add(tapGestureRecognizerLancamentoAtividade);
            ButtonLancamentoAtividade.GestureRecognizers.Add(tapGestureRecognizerLancamentoAtividade);
            LabelLancamentoAtividade.GestureRecognizers.Add(tapGestureRecognizerLancamentoAtividade);

            var tapGestureRecognizerListaLotes = new TapGestureRecognizer
            {
                Command = new Command(ButtonListaLotes_Clicked)
            };

            FrameListaLotes.GestureRecognizers.Add(tapGestureRecognizerListaLotes);
            ButtonListaLotes.GestureRecognizers.Add(tapGestureRecognizerListaLotes);
            LabelListaLotes.GestureRecognizers.Add(tapGestureRecognizerListaLotes);

            var tapGestureRecognizerListaLancamentos = new TapGestureRecognizer
            {
                Command = new Command(ButtonLancamentosRealizados_Clicked)
            };

            FrameLancamentosRealizados.GestureRecognizers.Add(tapGestureRecognizerListaLancamentos);
            ButtonLancamentosRealizados.GestureRecognizers.Add(tapGestureRecognizerListaLancamentos);
            LabelLancamentosRealizados.GestureRecognizers.Add(tapGestureRecognizerListaLancamentos);

            // Checked again with the same key that placed the two planning-entry tiles, so those
            // tiles only get their commands when they are on the page.
            if (await Utilities.Helpers.PermissaoSistema.FuncionarioHasPermissionAsync(AppResources.mnuPlantiPlanejamento_Lancar))
            {
                var tapGestureRecognizerLancamentoPlanejamento = new TapGestureRecognizer
                {
                    Command = new Command(ButtonLancamentoPlanejamento_Clicked)
                };

                FrameLancamentoPlanejamento.GestureRecognizers.Add(tapGestureRecognizerLancamentoPlanejamento);
                ButtonLancamentoPlanejamento.GestureRecognizers.Add(tapGestureRecognizerLancamentoPlanejamento);
                LabelLancamentoPlanejamento.GestureRecognizers.Add(tapGestureRecognizerLancamentoPlanejamento);

                var tapGestureRecognizerListaLancamentosPlanejamentos = new TapGestureRecognizer
                {
                    Command = new Command(ButtonLancamentosPlanejamentosRealizados_Clicked)
                };

                FrameLancamentosPlanejamentosRealizados.GestureRecognizers.Add(tapGestureRecognizerListaLancamentosPlanejamentos);
                ButtonLancamentosPlanejamentosRealizados.GestureRecognizers.Add(tapGestureRecognizerListaLancamentosPlanejamentos);
                LabelLancamentosPlanejamentosRealizados.GestureRecognizers.Add(tapGestureRecognizerListaLancamentosPlanejamentos);
            }

            if (await Utilities.Helpers.PermissaoSistema.FuncionarioHasPermissionAsync(AppResources.mnuPlantiPlanejamento))
            {
                var tapGestureRecognizerListaPlanejamento = new TapGestureRecognizer
                {
                    Command = new Command(ButtonPlanejamentos_Clicked)
                };

                FrameListaPlanejamentos.GestureRecognizers.Add(tapGestureRecognizerListaPlanejamento);
                ButtonListaPlanejamentos.GestureRecognizers.Add(tapGestureRecognizerListaPlanejamento);
                LabelListaPlanejamentos.GestureRecognizers.Add(tapGestureRecognizerListaPlanejamento);
            }

            if (await Utilities.Helpers.PermissaoSistema.FuncionarioHasPermissionAsync(AppResources.mnuPlanti_OrdemProducao_Edit))
            {
                // Reuses the variable name from the block above, but this recognizer wires
                // ButtonListaOrdemProducao_Clicked to the production-order tile.
                var tapGestureRecognizerListaPlanejamento = new TapGestureRecognizer
                {
                    Command = new Command(ButtonListaOrdemProducao_Clicked)
                };

                FrameListaOrdemProducao.GestureRecognizers.Add(tapGestureRecognizerListaPlanejamento);
                ButtonListaOrdemProducao.GestureRecognizers.Add(tapGestureRecognizerListaPlanejamento);
                LabelListaOrdemProducao.GestureRecognizers.Add(tapGestureRecognizerListaPlanejamento);
            }

            // Unsubscribing before subscribing keeps exactly one ButtonQRCode_Clicked handler on
            // the toolbar item however many times this runs. Removing a handler that is not
            // attached has no effect.
            QrCodeNavButton.Clicked -= ButtonQRCode_Clicked;
            QrCodeNavButton.Clicked += ButtonQRCode_Clicked;

        }

        /// <summary>
        /// Builds one pending-plans tile: today=true asks the service for plans dated today, and
        /// false asks for plans dated before today. It returns null when the result is empty so the
        /// caller can skip the row. The tile uses a star glyph and a red border, and tapping it
        /// opens the list with exactly the plans fetched here.
        /// </summary>
        private async Task<Frame> CreateButtonPlanejamentosPendentes(bool today)
        {
            var planejamentos = today ? await _planejamentoService.GetAllFullDateTodayAsync() : await _planejamentoService.GetAllFullDateBeforeTodayAsync();
            // An empty result yields no tile; CreateGrids checks for null before adding.
            if (!planejamentos.Any())
                return null;

            var labelText = new ExtendedLabel
            {
                Text = today ? AppResources.AccordionPlanejamentosToday : AppResources.AccordionPlanejamentosBeforeToday,
                VerticalTextAlignment = TextAlignment.Center

            };
            var labelButton =
                new ExtendedLabel
                {
                    Text = FontAwesome.Star,
                    FontFamily = "FontAwesome",
                    FontSize = 40,
                    BackgroundColor = Color.FromHex(Constants.Color.White)
                };

            var plannedGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(60)
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            plannedGrid.Children.Add(labelButton, 0, 0);
            plannedGrid.Children.Add(labelText, 1, 0);

            // Uses a red border where the fixed tiles use Constants.Color.Black, which sets
            // pending plans apart visually.
            var frame = new Frame
            {
                Content = plannedGrid,
                BorderColor = Color.Red,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // The command closes over planejamentos, so the list shown on tap is the one loaded
            // when the tile was built, not a fresh query.
            var tapGestureRecognizer = new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // Shares _planejamentos_Tapped with ButtonPlanejamentos_Clicked, so while any
                    // plan list is opening, taps on the other plan tiles are ignored as well.
                    if (_planejamentos_Tapped) return;
                    _planejamentos_Tapped = true;

                    try
                    {
                        // Passes the prefetched list and true as the last argument.
                        // ButtonPlanejamentos_Clicked instead passes null and the result of the
                        // execute-permission check.
                        await Utilities.Helpers.List.CallPlanejamentoListAsync(_planejamentoService, _deviceActionService, _settings, planejamentos, true);
                    }
                    catch (Exception e)
                    {
                        LogCrash(e, MethodBase.GetCurrentMethod().Name);
                    }

                    // Placed after the try/catch so a logged exception still unlocks the tile for
                    // the next tap.
                    _planejamentos_Tapped = false;
                })
            };

            frame.GestureRecognizers.Add(tapGestureRecognizer);
            labelButton.GestureRecognizers.Add(tapGestureRecognizer);
            labelText.GestureRecognizers.Add(tapGestureRecognizer);

            return frame;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clearing the flag lets the next OnAppearing run its redirect checks again after the
            // user comes back from another page.
            _appeared = false;
        }

        /// <summary>
        /// Declared async void because it overrides a void method. Its redirect logic runs at most
        /// once per appearance, and only while App.RedirectOnHome is set.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Stops a second OnAppearing with no OnDisappearing in between from repeating the
            // checks.
            if (_appeared)
                return;

            _appeared = true;

            if (App.RedirectOnHome)
            {
                // Cleared before any navigation, so the redirect happens once even though the
                // pushed page may later return to this one.
                App.RedirectOnHome = false;

                // The checks are ordered and exclusive. An unconfigured app goes to ConfigPage.
                // Otherwise a failed last sync only shows a toast and forces no new sync. Only
                // when neither applies is the age of the last sync tested.
                if (!Utilities.Helpers.Settings.Configurado)
                {
                    await App.NavigatePushAsync(new ConfigPage { BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor) });

                }
                else
                if (_syncService.LastSyncFailed == true)
                {
                    _deviceActionService.Toast(AppResources.SincronizacaoFalhaMensagemEntrada, false);
                }
                else if ((_syncService.LastSynced ?? new DateTime(1970, 1, 1)).AddDays(7) <= DateTime.UtcNow)
                {
                    // A null LastSynced counts as the start of 1970, which is always more than
                    // seven days before UtcNow, so a device that has never synced is sent here. A
                    // sync eight days ago gives a time one day in the past and qualifies; one six
                    // days ago does not. LastSynced is compared as a UTC time.
                    await App.NavigatePushAsync(new SincronizePage(false) { BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor) }); // exibe a tela de sync caso a última sync tenha ocorrido a mais de 7 dias.
                }
            }
        }

        #endregion

        #region Quick Menu Fields

        /// <summary>
        /// The Frames are public. The glyph and caption labels are private, typed as Label, and
        /// hold the ExtendedLabel instances created in the constructor.
        /// </summary>
        public Frame FrameListaLotes { get; set; }
        public Frame FrameListaPlanejamentos { get; set; }
        public Frame FrameLancamentosRealizados { get; set; }
        public Frame FrameLancamentoAtividade { get; set; }
        public Frame FrameLancamentoPlanejamento { get; set; }
        public Frame FrameLancamentosPlanejamentosRealizados { get; set; }
        public Frame FrameListaOrdemProducao { get; set; }
        private Label LabelLancamentoAtividade { get; set; }
        private Label LabelLancamentosRealizados { get; set; }
        private Label LabelListaPlanejamentos { get; set; }
        private Label LabelListaLotes { get; set; }
        private Label LabelLancamentoPlanejamento { get; set; }
        private Label LabelLancamentosPlanejamentosRealizados { get; set; }
        private Label LabelListaOrdemProducao { get; set; }
        private Label ButtonLancamentoAtividade { get; set; }
        private Label ButtonLancamentosRealizados { get; set; }
        private Label ButtonListaPlanejamentos { get; set; }
        private Label ButtonListaLotes { get; set; }
        private Label ButtonLancamentoPlanejamento { get; set; }
        private Label ButtonLancamentosPlanejamentosRealizados { get; set; }
        private Label ButtonListaOrdemProducao { get; set; }

        public Frame FrameConfig { get; set; }
        public Frame FrameSync { get; set; }
        public Frame FrameLogin { get; set; }
        private Label ButtonConfig { get; set; }
        private Label ButtonSync { get; set; }
        private Label ButtonLogIn { get; set; }
        private Label LabelConfig { get; set; }
        private Label LabelSync { get; set; }
        private Label LabelLogin { get; set; }

        /// <summary>
        /// Shared toolbar item. CreateGrids adds it at most once and keeps exactly one Clicked
        /// handler on it.
        /// </summary>
        public ToolbarItem QrCodeNavButton { get; set; }
        /// <summary>
        /// Grid is the authenticated layout and GridNotLogged the unauthenticated one. Their
        /// IsVisible flags are toggled as a pair in CreateGrids.
        /// </summary>
        private Grid Grid { get; set; }
        private Grid GridNotLogged { get; set; }

        #endregion

        #region Private Fields

        /// <summary>
        /// Set on first appearance and cleared in OnDisappearing, so OnAppearing's redirect checks
        /// run once per visit.
        /// </summary>
        bool _appeared;

        private readonly Abstractions.Services.ILoteService _loteService;
        private readonly Abstractions.Services.IDeviceActionService _deviceActionService;
        private readonly ISettings _settings;
        private readonly Abstractions.Services.IPlanejamentoService _planejamentoService;
        private readonly Abstractions.Services.ISyncService _syncService;
        private readonly Abstractions.Services.IAuthService _authService;
        private readonly Abstractions.Services.IFuncionarioService _funcionarioService;
        private readonly Abstractions.Services.IOrdemProducaoService _ordemProducaoService;

        /// <summary>
        /// One re-entrancy flag per tile or button. Each handler returns early while its flag is
        /// set and clears it once its awaited work finishes. _planejamentos_Tapped is shared by
        /// every plan-list entry point.
        /// </summary>
        bool _login_Tapped;
        bool _sync_Tapped;
        bool _config_Tapped;
        bool _planejamentos_Tapped;
        bool _lancamentosRealizados_Tapped;
        bool _lancamentosPlanejamentosRealizados_Tapped;
        bool _buttonListaLotes_Clicked;
        bool _qrCodeButtonClicked;
        bool _lancamentoAtividadeClicked;
        bool _lancamentoPlanejamentoClicked;
        bool _listaOrdemProducao_Tapped;

        #endregion

        #region EventHandlers

        /// <summary>
        /// The flag stays set for the whole push, so repeated taps while LoginPage opens push it
        /// only once. LoginPage receives null as its argument.
        /// </summary>
        private async void ButtonLogIn_Clicked()
        {
            if (_login_Tapped) return;
            _login_Tapped = true;

            await App.NavigatePushAsync(new LoginPage(null) { BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor) });

            _login_Tapped = false;
        }

        /// <summary>
        /// Opens SincronizePage with false, the same argument the automatic redirect in OnAppearing
        /// uses.
        /// </summary>
        private async void ButtonSync_Clicked()
        {
            if (_sync_Tapped) return;
            _sync_Tapped = true;

            await App.NavigatePushAsync(new SincronizePage(false) { BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor) });

            _sync_Tapped = false;
        }

        /// <summary>
        /// Opens the same ConfigPage that OnAppearing pushes when Settings.Configurado is false.
        /// </summary>
        private async void ButtonConfig_Clicked()
        {
            if (_config_Tapped) return;
            _config_Tapped = true;

            await App.NavigatePushAsync(new ConfigPage { BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor) });

            _config_Tapped = false;
        }

        /// <summary>
        /// Opens the full plan list. It passes null instead of a prefetched list, and the final
        /// argument is whether the user has the execute permission, evaluated on each tap.
        /// </summary>
        private async void ButtonPlanejamentos_Clicked()
        {
            if (_planejamentos_Tapped) return;
            _planejamentos_Tapped = true;

            try
            {
                await Utilities.Helpers.List.CallPlanejamentoListAsync(_planejamentoService, _deviceActionService, _settings, null, await Utilities.Helpers.PermissaoSistema.FuncionarioHasPermissionAsync(AppResources.mnuPlantiPlanejamento_Executar));
            }
            catch (Exception e)
            {
                LogCrash(e, MethodBase.GetCurrentMethod().Name);
            }

            _planejamentos_Tapped = false;
        }

        private async void ButtonLancamentosRealizados_Clicked()
        {
            if (_lancamentosRealizados_Tapped) return;
            _lancamentosRealizados_Tapped = true;

            // Resolved on each tap instead of being held in a field. This handler and the next
            // differ only in the planejamentos argument: false here, true there. Both pass
            // onlyIsSyncOnline false.
            var atividadeLancamentoService = Resolver.Resolve<Abstractions.Services.IAtividadeLancamentoService>();

            await Utilities.Helpers.List.CallAtividadesListAsync(atividadeLancamentoService, _deviceActionService, _settings, planejamentos: false, onlyIsSyncOnline: false);

            _lancamentosRealizados_Tapped = false;
        }

        private async void ButtonLancamentosPlanejamentosRealizados_Clicked()
        {
            if (_lancamentosPlanejamentosRealizados_Tapped) return;
            _lancamentosPlanejamentosRealizados_Tapped = true;

            var atividadeLancamentoService = Resolver.Resolve<Abstractions.Services.IAtividadeLancamentoService>();

            await Utilities.Helpers.List.CallAtividadesListAsync(atividadeLancamentoService, _deviceActionService, _settings, planejamentos: true, onlyIsSyncOnline: false);

            _lancamentosPlanejamentosRealizados_Tapped = false;
        }

        /// <summary>
        /// Shows a loading indicator while the lots for the current EmpresaId load, hides it, then
        /// pushes a single-selection list titled TitleListaLotes over the result.
        /// </summary>
        private async void ButtonListaLotes_Clicked()
        {
            if (_buttonListaLotes_Clicked) return;
            _buttonListaLotes_Clicked = true;

            var authService = Resolver.Resolve<Abstractions.Services.IAuthService>();

            try
            {
                await _deviceActionService.ShowLoadingAsync(AppResources.LoadingLotes, false, false);
                // Convert.ToInt32 gives 0 for a null EmpresaId. A value that is not a number throws,
                // and the catch below logs it.
                var lotes = await _loteService.GetFullAllAsync(Convert.ToInt32(authService.EmpresaId));
                await _deviceActionService.HideLoadingAsync();

                await App.NavigatePushAsync(new Views.List.SingleSelectableLoteListPage(AppResources.TitleListaLotes, lotes));
            }
            catch (Exception e)
            {
                LogCrash(e, MethodBase.GetCurrentMethod().Name);
            }

            _buttonListaLotes_Clicked = false;
        }

        /// <summary>
        /// Signature matches the ToolbarItem.Clicked event. It hands CallScanPage to
        /// QrCode.CallScanPage as a callback, and the flag covers only that await.
        /// </summary>
        private async void ButtonQRCode_Clicked(object sender, EventArgs e)
        {
            if (_qrCodeButtonClicked)
                return;

            _qrCodeButtonClicked = true;

            try
            {
                await QrCode.CallScanPage(CallScanPage);
            }
            catch (Exception ex)
            {
                // Logged with a fixed subcategory string instead of a method name.
                LogCrash(ex, "HomePage/ScanPage");
            }

            _qrCodeButtonClicked = false;
        }

        /// <summary>
        /// Pushes ScanPage and returns right away. The lambda runs later, whenever the scanner
        /// reports a code, and does all the routing.
        /// </summary>
        private async Task CallScanPage()
        {
            var scanPage = new ScanPage(qrcode =>
            {
                // Switches to the main thread before the callback touches navigation, alerts or
                // toasts.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Pops the scanner first so every later page, toast or alert appears over the
                    // home page rather than over the scanner.
                    await Navigation.PopAsync();

                    // A null or whitespace-only code goes straight to the QRCodeNaoReconhecido
                    // alert.
                    if (!string.IsNullOrWhiteSpace(qrcode))
                    {
                        try
                        {
                            // GetObject returns a pair: Item1 is the QrCodeTypes value that picks
                            // the route, and Item2 is the decoded object.
                            var objType = await QrCode.GetObject(qrcode, true);

                            // Production-order codes bypass the activity flow. The single order is
                            // wrapped in a one-item list, the same list shape
                            // NavigateExpedicaoPage receives from the multi-select list in
                            // ButtonListaOrdemProducao_Clicked.
                            if (objType.Item1 == QrCodeTypes.OrdemProducaoDTO)
                            {
                                var ordemProducao = (OrdemProducaoDTO)objType.Item2;

                                await Utilities.Helpers.PageHelper.NavigateExpedicaoPage(new System.Collections.Generic.List<OrdemProducaoDTO> { ordemProducao });

                                // Clears the toolbar flag on this route too, before returning.
                                _qrCodeButtonClicked = false;

                                return;
                            }

                            // Every other code type is read into a fresh view model. A non-empty
                            // Item1 in the result is treated as a message: it is shown as a toast
                            // and no page opens.
                            var atividadelancamento = new AtividadeLancamentoViewModel();

                            var readQrCode = await QrCode.ReadQrCodeAsync(atividadelancamento, objType, false);

                            if (!string.IsNullOrEmpty(readQrCode.Item1))
                            {
                                _deviceActionService.Toast(readQrCode.Item1, false);
                                return;
                            }

                            // The carousel receives the same view model instance that
                            // ReadQrCodeAsync was given, with true as its last argument. The menu
                            // tiles pass null and false instead.
                            await App.MenuNavigateNewPage(new LancamentoAtividadeCarouselPage(atividadelancamento, false, false, true));
                        }
                        catch (Exception ex)
                        {
                            // Hides the loading indicator in case it is still up, logs the
                            // exception, then shows its message in an alert titled TitleQRCode.
                            await _deviceActionService.HideLoadingAsync();
                            LogCrash(ex, MethodBase.GetCurrentMethod().Name);
                            await DisplayAlert(AppResources.TitleQRCode, ex.Message, AppResources.Ok);
                        }
                    }
                    else
                    {
                        await DisplayAlert(AppResources.TitleQRCode, AppResources.QRCodeNaoReconhecido, AppResources.Ok);
                    }
                });
            });

            await Navigation.PushAsync(scanPage);
        }

        /// <summary>
        /// Shows a loading indicator, then opens an empty activity carousel: a null view model and
        /// three false flags. This handler does not hide the indicator.
        /// </summary>
        private async void ButtonLancamentoAtividade_Clicked()
        {
            if (_lancamentoAtividadeClicked) return;
            _lancamentoAtividadeClicked = true;

            await _deviceActionService.ShowLoadingAsync(AppResources.Loading, false, true);

            await App.MenuNavigateNewPage(new LancamentoAtividadeCarouselPage(null, false, false, false));

            _lancamentoAtividadeClicked = false;
        }

        /// <summary>
        /// Opens the same carousel as ButtonLancamentoAtividade_Clicked, but with true as the
        /// second argument and without showing a loading indicator first.
        /// </summary>
        private async void ButtonLancamentoPlanejamento_Clicked()
        {
            if (_lancamentoPlanejamentoClicked) return;
            _lancamentoPlanejamentoClicked = true;

            await App.MenuNavigateNewPage(new LancamentoAtividadeCarouselPage(null, true, false, false));

            _lancamentoPlanejamentoClicked = false;
        }

        /// <summary>
        /// Runs four stages in order: test server connectivity, sync production orders unless
        /// Settings.ExpedicaoSync is set, load the orders for the current EmpresaId, and open a
        /// multi-selection list whose callback passes the chosen orders to NavigateExpedicaoPage.
        /// </summary>
        private async void ButtonListaOrdemProducao_Clicked()
        {
            if (_listaOrdemProducao_Tapped) return;
            _listaOrdemProducao_Tapped = true;

            try
            {
                await _deviceActionService.ShowLoadingAsync(AppResources.TestConnectivity, false, false);
                var conected = await _syncService.TestServerConnectivity();
                if (!conected)
                {
                    _deviceActionService.Toast(AppResources.SemConexao, false);
                    // The return below skips the reset at the end of the method, so the flag is
                    // cleared here, along with hiding the loading indicator.
                    _listaOrdemProducao_Tapped = false;
                    await _deviceActionService.HideLoadingAsync();
                    return;
                }

                // The loading text changes at each stage: TestConnectivity, then
                // SyncOrdemProducao, then LoadingOrdemProducao.
                await _deviceActionService.ShowLoadingAsync(AppResources.SyncOrdemProducao, false, false);
                // When ExpedicaoSync is true, SyncOrdemProducao is skipped and the method goes
                // straight to loading.
                if (!Utilities.Helpers.Settings.ExpedicaoSync)
                    await _syncService.SyncOrdemProducao();

                await Task.Delay(250);
                await _deviceActionService.ShowLoadingAsync(AppResources.LoadingOrdemProducao, false, false);
                // Convert.ToInt32 behaves as described in ButtonListaLotes_Clicked: 0 for a null
                // EmpresaId, and an exception for a non-numeric one, which the catch below logs.
                var lista = await _ordemProducaoService.GetAllAsync(Convert.ToInt32(_authService.EmpresaId));
                await _deviceActionService.HideLoadingAsync();
                await Utilities.Helpers.List.CallMultipleSelectableListAsync<OrdemProducaoDTO>(null, async (sender, args) =>
                {
                    // The sender is cast to the list page to read its selection. Only entries with
                    // IsSelected set are taken and unwrapped to their OrdemProducaoDTO items; with
                    // nothing selected the callback does nothing.
                    var items = ((Views.List.MultipleSelectableListPage<OrdemProducaoDTO>)sender).SelectedItems
                        .Where(i => i.IsSelected)
                        .Select(i => i.Item);

                    if (items.Any())
                        await Utilities.Helpers.PageHelper.NavigateExpedicaoPage(items.ToList());
                }, null, lista, "IdOC", null);

            }
            catch (Exception e)
            {
                LogCrash(e, MethodBase.GetCurrentMethod().Name);
            }

            _listaOrdemProducao_Tapped = false;
        }


        #endregion

        #region Logger

        /// <summary>
        /// Implements ICrash and is used by every catch block on this page. The category is the
        /// runtime type name, so a subclass would log under its own name, and subCategory records
        /// where the failure happened.
        /// </summary>
        public void LogCrash(Exception e, string subCategory)
        {
            Utilities.Helpers.Crash.Log(e, GetType().Name, subCategory);
        }

        #endregion
    }
}
