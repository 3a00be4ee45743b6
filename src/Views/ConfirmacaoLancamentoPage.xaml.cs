/*
 * Shows one stored activity entry, chosen by an id string, on a confirmation screen built entirely
 * in code. The constructor resolves its services, creates a titled section for each kind of entry
 * detail, and lays out a table above a bottom bar that holds a single check-mark button. Only the
 * activity section is placed in the table root at construction; any other section appears only
 * once AdicionarSectionRoot is called with it. Each time the page appears, it loads the full entry
 * behind a loading indicator and rebuilds the activity section from it.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using Plugin.Settings.Abstractions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEVIA.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmacaoLancamentoPage : ContentPage, ICrash
    {
        #region Injeções

        /// <summary>
        /// These services are obtained through Resolver.Resolve in the constructor rather than
        /// passed in, so their registrations must exist before the page is created.
        /// </summary>
        private readonly IDeviceActionService _deviceActionService;
        private readonly IFuncionarioService _funcionarioService;
        private readonly IEmpresaService _empresaService;
        private readonly ISyncService _syncService;
        private readonly IAtividadeLancamentoService _atividadeLancamentoService;
        private readonly IAuthService _authService;
        private readonly ISettings _settings;
        /// <summary>
        /// Id of the entry to show; it is kept for the page's lifetime and passed to
        /// GetFullByIdAsync on every appearance.
        /// </summary>
        private readonly string _idLancamentoAtividade;

        #endregion

        #region Globais

        /// <summary>
        /// Holds the entry loaded by the most recent OnAppearing and stays null until the first
        /// load completes.
        /// </summary>
        private AtividadeLancamentoDTO _atividadeLancamento; 

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the layout once; the data is filled in later by OnAppearing, so the page can be
        /// constructed before the entry is read.
        /// </summary>
        public ConfirmacaoLancamentoPage(string idLancamentoAtividade)
        {
            _authService = Resolver.Resolve<IAuthService>();

            _settings = Resolver.Resolve<ISettings>();

            _funcionarioService = Resolver.Resolve<IFuncionarioService>();

            _empresaService = Resolver.Resolve<IEmpresaService>();

            _deviceActionService = Resolver.Resolve<IDeviceActionService>();

            _syncService = Resolver.Resolve<ISyncService>();

            _atividadeLancamentoService = Resolver.Resolve<IAtividadeLancamentoService>();

            // Called after the services are resolved and before Title and Content are set, so
            // values set in code here are not replaced by the XAML setup.
            InitializeComponent();

            Title = AppResources.TitleConfirmacaoLancamento;

            _idLancamentoAtividade = idLancamentoAtividade;

            // The button's text is a FontAwesome glyph, so it displays as an icon only because
            // FontFamily is set to that font.
            ButtonConfirm = new ExtendedButton()
            {
                Text = FontAwesome.Check,
                FontFamily = "FontAwesome",
                FontSize = 30
            };

            // Every section takes its header text from the localized AppResources strings, so the
            // headers follow the app's language.
            TableSectionAtividade = new TableSection(AppResources.TableTitleAtividade);
            TableSectionFuncionario = new TableSection(AppResources.TableTitleFuncionario);
            TableSectionMef = new TableSection(AppResources.TitleMef);
            TableSectionLocalizacao = new TableSection(AppResources.TitleLocalizacaoOrigem);
            TableSectionLocalizacaoSub = new TableSection(AppResources.TitleLocalizacaoSubOrigem);
            TableSectionLocalizacaoEspecifica = new TableSection(AppResources.TitleLocalizacaoEspecificaOrigem);
            TableSectionLocalizacaoDestino = new TableSection(AppResources.TitleLocalizacaoDestino);
            TableSectionLocalizacaoSubDestino = new TableSection(AppResources.TitleLocalizacaoSubDestino);
            TableSectionLocalizacaoEspecificaDestino = new TableSection(AppResources.TitleLocalizacaoEspecificaDestino);
            TableSectionCicloProdutivo = new TableSection(AppResources.TitleCicloProdutivoOrigem);
            TableSectionEstagio = new TableSection(AppResources.TitleEstagio);
            TableSectionProduto = new TableSection(AppResources.TitleProduto);
            TableSectionLote = new TableSection(AppResources.TitleLote);
            TableSectionDescarteMotivo = new TableSection(AppResources.TitleDescarteMotivo);
            TableSectionAlvo = new TableSection(AppResources.TitleAlvo);
            TableSectionAvaliacao = new TableSection(AppResources.TitleAlvoAvaliacao);
            TableSectionRequisicao = new TableSection(AppResources.TitleRequisicao);
            TableSectionObservacao = new TableSection(AppResources.TitleObservacao);
            TableSectionNovaEmpresa = new TableSection(AppResources.TitleNovaEmpresa);

            // The root begins with the activity section alone; other sections are appended after
            // it in the order they are added.
            var root = new TableRoot
            {
                TableSectionAtividade
            };
            // The group header text and divider both use the hex value from
            // Constants.Color.Primary, while the header background is transparent.
            Table = new ExtendedTableView()
            {
                Root = root,
                GroupHeaderTextColor = Color.FromHex(Constants.Color.Primary),
                GroupHeaderDividerColor = Color.FromHex(Constants.Color.Primary),
                GroupHeaderBackGroundColor = Color.Transparent,
                GroupHeaderTextSize = 19
            };

            // The bottom bar receives its buttons as an array; here it holds only the confirm
            // button.
            var bottomNavigation = new BottomNavigation(new Button[] { ButtonConfirm });

            // The stack fills the page, with the table above the bottom bar in that child order.
            Content = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    Table,
                    bottomNavigation
                }
            };
        }

        #endregion

        #region TableView

        /// <summary>
        /// Typed as TableView, so AdicionarSectionRoot reaches the sections through Table.Root.
        /// </summary>
        private TableView Table { get; set; }

        #endregion

        #region Atividade

        private ExtendedTextCell TextCellAtividade { get; set; }
        private TableSection TableSectionAtividade { get; set; }
        private ExtendedViewCellDate DatePickerData { get; set; }
        private ExtendedViewCellTime TimePickerCellHoraInicial { get; set; }
        private ExtendedViewCellTime TimePickerCellHoraFinal { get; set; }

        #endregion

        #region Funcionario

        private ExtendedTextCell TextCellFuncionario { get; set; }
        private TableSection TableSectionFuncionario { get; set; }

        #endregion

        #region Mef

        private ExtendedTextCell TextCellMef { get; set; }
        private TableSection TableSectionMef { get; set; }

        #endregion

        #region Descarte Motivo

        private ExtendedTextCell TextCellDescarteMotivo { get; set; }
        private TableSection TableSectionDescarteMotivo { get; set; }

        #endregion

        #region Alvo

        private ExtendedTextCell TextCellAlvo { get; set; }
        private TableSection TableSectionAlvo { get; set; }

        #endregion

        #region Avaliacao

        private ExtendedTextCell TextCellAvaliacao { get; set; }
        private TableSection TableSectionAvaliacao { get; set; }

        #endregion

        #region Localizacao

        private ExtendedTextCell TextCellLocalizacao { get; set; }
        private TableSection TableSectionLocalizacao { get; set; }

        #endregion

        #region LocalizacaoSub

        private ExtendedTextCell TextCellLocalizacaoSub { get; set; }
        private TableSection TableSectionLocalizacaoSub { get; set; }

        #endregion

        #region LocalizacaoEspecifica

        private ExtendedTextCell TextCellLocalizacaoEspecifica { get; set; }
        private TableSection TableSectionLocalizacaoEspecifica { get; set; }

        #endregion

        #region LocalizacaoDestino

        private ExtendedTextCell TextCellLocalizacaoDestino { get; set; }
        private TableSection TableSectionLocalizacaoDestino { get; set; }

        #endregion

        #region LocalizacaoSubDestino

        private ExtendedTextCell TextCellLocalizacaoSubDestino { get; set; }
        private TableSection TableSectionLocalizacaoSubDestino { get; set; }

        #endregion

        #region LocalizacaoEspecificaDestino

        private ExtendedTextCell TextCellLocalizacaoEspecificaDestino { get; set; }
        private TableSection TableSectionLocalizacaoEspecificaDestino { get; set; }

        #endregion

        #region CicloProdutivo

        private ExtendedTextCell TextCellCicloProdutivo { get; set; }
        private TableSection TableSectionCicloProdutivo { get; set; }

        #endregion

        #region Estagio

        private ExtendedTextCell TextCellEstagio { get; set; }
        private TableSection TableSectionEstagio { get; set; }

        #endregion

        #region Lote

        private ExtendedTextCell TextCellLote { get; set; }
        private TableSection TableSectionLote { get; set; }

        #endregion

        #region Produto

        private ExtendedTextCell TextCellProduto { get; set; }
        private TableSection TableSectionProduto { get; set; }

        #endregion

        #region Requisicao

        private ExtendedTextCell TextCellRequisicao { get; set; }
        private TableSection TableSectionRequisicao { get; set; }

        #endregion

        #region Observacao

        /// <summary>
        /// Unlike the other detail cells, the observation cell is an EntryCell, which lets the user
        /// type into it.
        /// </summary>
        private EntryCell TextCellObservacao { get; set; }
        private TableSection TableSectionObservacao { get; set; }

        #endregion

        #region Nova Empresa

        private ExtendedTextCell TextCellNovaEmpresa { get; set; }
        private TableSection TableSectionNovaEmpresa { get; set; }

        #endregion

        #region ExtendedButtons

        private ExtendedButton ButtonConfirm { get; set; }

        #endregion

        #region Métodos

        /// <summary>
        /// Appends the section at the end of the root, so the sections appear on screen in the
        /// order this method is called.
        /// </summary>
        private void AdicionarSectionRoot(TableSection section)
        {
            Table.Root.Add(section);
        }

        /// <summary>
        /// Two overloads add either a text cell or a date cell to a section, each appended after
        /// the cells already there.
        /// </summary>
        private void AdicionarItemSection(TableSection section, ExtendedTextCell cell)
        {
            section.Add(cell);
        }

        private void AdicionarItemSection(TableSection section, ExtendedViewCellDate cell)
        {
            section.Add(cell);
        }

        #endregion

        #region Events

        /// <summary>
        /// Runs on every appearance, not only the first, and each run replaces the activity cell
        /// and date cell in the Atividade section. The entry is read again each time, so the cells
        /// reflect its stored state at that moment.
        /// </summary>
        protected override async void OnAppearing()
        {
            // The base call runs first, before the loading indicator and the awaited load.
            base.OnAppearing();

            // The loading indicator is shown before the fetch and hidden only after both cells
            // have been placed in the section.
            await _deviceActionService.ShowLoadingAsync(AppResources.LoadingAtividadeLancamento, false, false);

            // The entry is fetched fully by its id, and the cells below read its Atividade and
            // DataInicial values, so both the entry and its Atividade must be present.
            _atividadeLancamento = await _atividadeLancamentoService.GetFullByIdAsync(_idLancamentoAtividade);

            // A new cell is created on every appearance instead of the existing one being updated.
            TextCellAtividade = new ExtendedTextCell()
            {
                Text = _atividadeLancamento.Atividade.Descricao
            };

            // The date picker starts at the entry's DataInicial value.
            DatePickerData = new ExtendedViewCellDate()
            {
                DatePicker = new DatePicker()
                {
                    Date = _atividadeLancamento.DataInicial,
                }
            };

            // Clearing first keeps the section to exactly two cells; without it, every return to
            // the page would append another activity cell and date cell.
            TableSectionAtividade.Clear();
            AdicionarItemSection(TableSectionAtividade, TextCellAtividade);
            AdicionarItemSection(TableSectionAtividade, DatePickerData);

            // Reached only after the fetch and both inserts have finished.
            await _deviceActionService.HideLoadingAsync();
        } 

        #endregion

        #region Fields

        private bool _desappearing;

        #endregion

        #region Lifecycle

        /// <summary>
        /// Fired when the page is no longer the main active window, i.e. the user directs elsewhere.
        /// </summary>
        protected override void OnDisappearing()
        {
            // The base call runs before the flag is set.
            base.OnDisappearing();

            // The flag stays true after the page reappears, because OnAppearing does not reset it.
            _desappearing = true;
        } 

        #endregion

        /// <summary>
        /// Implements ICrash by logging the exception with the runtime type name as its category,
        /// so a subclass would be logged under its own name.
        /// </summary>
        public void LogCrash(Exception e, string subCategory)
        {
            Crash.Log(e, GetType().Name, subCategory);
        }
    }
}
