/*
 * Builds, in code, an entry form for recording an activity as a TableView with a bottom bar of
 * cancel, photo and save buttons. The constructor resolves every service through Resolver, sets
 * the mode flags from its arguments and calls Init with either the entry it was given or a fresh
 * one. Init is async void: it may first await a lookup to add the logged-in employee, and only
 * then creates the cells, binds them by property path, builds the table with just the activity
 * section and subscribes the handlers. TableAddSectionAt later inserts a section at a given
 * position by rebuilding the table root.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using Plugin.Settings.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEVIA.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LancamentoAtividadePage : ContentPage, ICrash
    {
        #region Services

        /// <summary>
        /// Each service is resolved once in the constructor, before Init runs, and is readonly, so
        /// it cannot be replaced after construction.
        /// </summary>
        private readonly IDeviceInfoService _deviceInfoService;
        private readonly IDeviceActionService _deviceActionService;
        private readonly ISettings _settings;
        private readonly IAtividadeLancamentoService _atividadeLancamentoService;
        private readonly IAtividadeService _atividadeService;
        private readonly IAtividadeFuncionarioService _atividadeFuncionarioService;
        private readonly IAtividadeMefService _atividadeMefService;
        private readonly IFuncionarioService _funcionarioService;
        private readonly IMefService _mefService;
        private readonly IDescarteMotivoService _descarteMotivoService;
        private readonly IAlvoService _alvoService;
        private readonly IAlvoAvaliacaoService _alvoAvaliacaoService;
        private readonly IProdutoPorAtividadeService _produtoPorAtividadeService;
        private readonly IProdutoService _produtoService;
        private readonly IProdutoResultadoColheitaService _produtoResultadoColheita;
        private readonly IProdutoComposicaoService _produtoComposicaoService;
        private readonly IEmpresaService _empresaService;
        private readonly IServiceLocalizacao _serviceLocalizacao;
        private readonly ILocalizacaoSubService _localizacaoSubService;
        private readonly ILocalizacaoEspecificaService _localizacaoEspecificaService;
        private readonly ICicloProdutivoService _cicloProdutivoService;
        private readonly ICicloProdutivoProdutoService _cicloProdutivoProdutoService;
        private readonly IEstagioService _estagioService;
        private readonly ILoteService _loteService;
        private readonly ILoteLocalizacaoService _loteLocalizacaoService;
        private readonly IAtividadeGrupoFuncionarioService _atividadeGrupoFuncionario;
        private readonly IAuthService _authService;
        private readonly IFileService _fileService;
        private readonly IImageService _imageService;
        private readonly IRequisicaoService _requisicaoService;
        private readonly IColunasPersonalizadasService _colunasPersonalizadasService;
        private readonly ILocalizeService _localizeService;

        #endregion Services

        #region Fields

        /// <summary>
        /// Set to true at the end of the constructor, together with _firstAtividade.
        /// </summary>
        private bool _firstLoad;
        private bool _dontrefreshscreen;
        private bool _save;
        private bool _saveClicked;
        private bool _buttonPhoto;
        private bool _buttonCancel;
        /// <summary>
        /// True whenever the constructor received an entry. This differs from _edicao, which only
        /// mirrors the edicao argument.
        /// </summary>
        private bool _editing;
        private bool _edicao;
        private bool _fromScanner;
        private bool _firstAtividade;
        private bool _lancamentoPlanejamento;
        /// <summary>
        /// True from the start when an entry is passed or in planning mode. Otherwise it becomes
        /// true only when the final-time picker gains focus.
        /// </summary>
        private bool _horaFinalInformada;
        /// <summary>
        /// True when editing, or when the SalvarLancamentoEmAdamento setting is on.
        /// </summary>
        private bool _settings_salvarAndamento;

        #region Cell Tapped Fields

        private bool _atividadeTapped;
        private bool _funcionario_Tapped;
        private bool _mef_Tapped;
        private bool _localizacao_Tapped;
        private bool _localizacaoSub_Tapped;
        private bool _localizacaoEspecifica_Tapped;
        private bool _localizacaoDestino_Tapped;
        private bool _localizacaoSubDestino_Tapped;
        private bool _localizacaoEspecificaDestino_Tapped;
        private bool _cicloProdutivo_Tapped;
        private bool _estagio_Tapped;
        private bool _alvo_Tapped;
        private bool _avaliacao_Tapped;
        private bool _descarteMotivo_Tapped;
        private bool _lote_Tapped;
        private bool _produto_Tapped;
        private bool _requisicao_tapped;
        private bool _novaEmpresa_Tapped;

        #endregion Cell Tapped Fields

        #endregion Fields

        #region Properties

        /// <summary>
        /// Init builds this table and places it in Content. TableAddSectionAt replaces its Root and
        /// not the table itself, so Content keeps pointing to it.
        /// </summary>
        private TableView Table { get; set; }
        private ExtendedTextCell TextCellAtividade { get; set; }
        private TableSection TableSectionAtividade { get; set; }
        private ExtendedViewCellDate DatePickerData { get; set; }
        private ExtendedViewCellTime TimePickerCellHoraInicial { get; set; }
        private ExtendedViewCellTime TimePickerCellHoraFinal { get; set; }
        private ExtendedTextCell TextCellFuncionario { get; set; }
        private TableSection TableSectionFuncionario { get; set; }
        private ExtendedTextCell TextCellMef { get; set; }
        private TableSection TableSectionMef { get; set; }
        private ExtendedTextCell TextCellDescarteMotivo { get; set; }
        private TableSection TableSectionDescarteMotivo { get; set; }
        private ExtendedTextCell TextCellAlvo { get; set; }
        private TableSection TableSectionAlvo { get; set; }
        private ExtendedTextCell TextCellAvaliacao { get; set; }
        private TableSection TableSectionAvaliacao { get; set; }
        private ExtendedTextCell TextCellLocalizacao { get; set; }
        private TableSection TableSectionLocalizacao { get; set; }
        private ExtendedTextCell TextCellLocalizacaoSub { get; set; }
        private TableSection TableSectionLocalizacaoSub { get; set; }
        private ExtendedTextCell TextCellLocalizacaoEspecifica { get; set; }
        private TableSection TableSectionLocalizacaoEspecifica { get; set; }
        private ExtendedTextCell TextCellLocalizacaoDestino { get; set; }
        private TableSection TableSectionLocalizacaoDestino { get; set; }
        private ExtendedTextCell TextCellLocalizacaoSubDestino { get; set; }
        private TableSection TableSectionLocalizacaoSubDestino { get; set; }
        private ExtendedTextCell TextCellLocalizacaoEspecificaDestino { get; set; }
        private TableSection TableSectionLocalizacaoEspecificaDestino { get; set; }
        private ExtendedTextCell TextCellCicloProdutivo { get; set; }
        private TableSection TableSectionCicloProdutivo { get; set; }
        private ExtendedTextCell TextCellEstagio { get; set; }
        private TableSection TableSectionEstagio { get; set; }
        private ExtendedTextCell TextCellLote { get; set; }
        private TableSection TableSectionLote { get; set; }
        private ExtendedTextCell TextCellProduto { get; set; }
        private TableSection TableSectionProduto { get; set; }
        private ExtendedTextCell TextCellRequisicao { get; set; }
        private TableSection TableSectionRequisicao { get; set; }
        private EntryCell TextCellObservacao { get; set; }
        private TableSection TableSectionObservacao { get; set; }
        private ExtendedTextCell TextCellNovaEmpresa { get; set; }
        private TableSection TableSectionNovaEmpresa { get; set; }
        private ExtendedButton ButtonPhoto { get; set; }
        private ExtendedButton ButtonSave { get; set; }
        private ExtendedButton ButtonCancel { get; set; }
        /// <summary>
        /// Public, so code outside the page can set or read it.
        /// </summary>
        public bool ReadingQrCode { get; set; }
        /// <summary>
        /// The entry being filled in. Init assigns it, either the entry passed to the constructor
        /// or a new one.
        /// </summary>
        public AtividadeLancamentoViewModel AtividadeLancamento { get; set; }

        #endregion Properties

        #region Init

        /// <summary>
        /// Recebe um lançamento que não foi salvo e preenche na nova tela.
        /// </summary>
        public LancamentoAtividadePage(AtividadeLancamentoViewModel atividadeLancamento = null, bool lancamentoPlanejamento = false, bool edicao = false, bool fromScanner = false)
        {
            _lancamentoPlanejamento = lancamentoPlanejamento;

            #region inicializa os serviços

            // These must be resolved before Init is called, because Init uses _funcionarioService
            // and _authService.
            _deviceInfoService = Utilities.Resolver.Resolve<IDeviceInfoService>();
            _deviceActionService = Utilities.Resolver.Resolve<IDeviceActionService>();
            _settings = Utilities.Resolver.Resolve<Plugin.Settings.Abstractions.ISettings>();
            _descarteMotivoService = Utilities.Resolver.Resolve<IDescarteMotivoService>();
            _alvoService = Utilities.Resolver.Resolve<IAlvoService>();
            _alvoAvaliacaoService = Utilities.Resolver.Resolve<IAlvoAvaliacaoService>();
            _atividadeLancamentoService = Utilities.Resolver.Resolve<IAtividadeLancamentoService>();
            _atividadeService = Utilities.Resolver.Resolve<IAtividadeService>();
            _atividadeMefService = Utilities.Resolver.Resolve<IAtividadeMefService>();
            _atividadeFuncionarioService = Resolver.Resolve<IAtividadeFuncionarioService>();
            _funcionarioService = Resolver.Resolve<IFuncionarioService>();
            _mefService = Resolver.Resolve<IMefService>();
            _produtoService = Resolver.Resolve<IProdutoService>();
            _produtoResultadoColheita = Resolver.Resolve<IProdutoResultadoColheitaService>();
            _produtoComposicaoService = Resolver.Resolve<IProdutoComposicaoService>();
            _empresaService = Resolver.Resolve<IEmpresaService>();
            _serviceLocalizacao = Resolver.Resolve<IServiceLocalizacao>();
            _localizacaoSubService = Resolver.Resolve<ILocalizacaoSubService>();
            _localizacaoEspecificaService = Resolver.Resolve<ILocalizacaoEspecificaService>();
            _cicloProdutivoService = Resolver.Resolve<ICicloProdutivoService>();
            _cicloProdutivoProdutoService = Resolver.Resolve<ICicloProdutivoProdutoService>();
            _estagioService = Resolver.Resolve<IEstagioService>();
            _loteService = Resolver.Resolve<ILoteService>();
            _loteLocalizacaoService = Resolver.Resolve<ILoteLocalizacaoService>();
            _produtoPorAtividadeService = Resolver.Resolve<IProdutoPorAtividadeService>();
            _atividadeGrupoFuncionario = Resolver.Resolve<IAtividadeGrupoFuncionarioService>();
            _authService = Resolver.Resolve<IAuthService>();
            _fileService = Resolver.Resolve<IFileService>();
            _imageService = Resolver.Resolve<IImageService>();
            _requisicaoService = Resolver.Resolve<IRequisicaoService>();
            _colunasPersonalizadasService = Resolver.Resolve<IColunasPersonalizadasService>();
            _localizeService = Resolver.Resolve<ILocalizeService>();

            #endregion inicializa os serviços

            _edicao = edicao;
            _fromScanner = fromScanner;
            // Any entry passed in counts as editing, whether or not it was saved before; one
            // started from a scanned label still gets its activity's defaults (_fromScanner).
            _editing = atividadeLancamento != null;
            // The non-short-circuit | evaluates both bools and gives the same result as ||.
            // Example: a new entry that is not a planning entry gives false, so the final time
            // counts as informed only after its picker is focused.
            _horaFinalInformada = atividadeLancamento != null | lancamentoPlanejamento;
            // Example: a new entry with the setting off gives false. Any entry passed in gives
            // true, whatever the setting says.
            _settings_salvarAndamento = _editing || Utilities.Helpers.Settings.SalvarLancamentoEmAdamento;

            // A new entry starts with EmAndamento = true and carries the planning flag. A passed
            // entry is used as given, and its own LancamentoPlanejamento decides the title and the
            // buttons.
            Init(atividadeLancamento != null ? atividadeLancamento : (new AtividadeLancamentoViewModel() { EmAndamento = true, LancamentoPlanejamento = lancamentoPlanejamento }));

            // Because Init is async void, when it awaits the employee lookup control returns here.
            // These flags are then set before Init has built any cells.
            _firstLoad = true;
            _firstAtividade = true;
        }

        /// <summary>
        /// The constructor cannot await this method. If the logged-in-employee setting is on, the
        /// page can be shown with no Content until the lookup completes and the rest of Init runs.
        /// </summary>
        private async void Init(AtividadeLancamentoViewModel atividadeLancamento)
        {
            AtividadeLancamento = atividadeLancamento;

            // The planning flag comes from the view model, which for an entry passed in may differ
            // from the constructor argument.
            Title = AtividadeLancamento.LancamentoPlanejamento ? AppResources.TitleLancamentoPlanejamento : AppResources.TitleLancamentoAtividade;

            #region Adiciona o usuario logado

            // When the setting is on, the logged-in user's id is converted to an int and used to
            // load that employee.
            if (Utilities.Helpers.Settings.AdicionarFuncionarioLogadoLancamentoAtividade)
            {
                var func = await _funcionarioService.GetByIdAsync(Convert.ToInt32(_authService.UserId));

                // All returns true on an empty list, so the user is added to an entry with no
                // employees. The user is skipped when an item with the same IdFuncionario is
                // already present, so no duplicate is added.
                if (atividadeLancamento.AtividadeLancamentoFuncionarios.All(i => i.IdFuncionario != func.Id))
                {
                    // The added employee is marked IsSelected and carries both the id and the
                    // loaded Funcionario object.
                    atividadeLancamento.AtividadeLancamentoFuncionarios.Add(new AtividadeLancamentoFuncionarioViewModel
                    {
                        IdFuncionario = func.Id,
                        NomeFuncionario = func.Nome,
                        Funcionario = func,
                        IsSelected = true
                    });
                }
            }

            #endregion Adiciona o usuario logado

            #region atribui valor null em todos os objetos para forçar a sua recarga ao carregar a pagina

            // Only the buttons, activity cell, date and time cells, activity section and table are
            // rebuilt below. The other cells and sections nulled here stay null when Init ends.
            // The descarte motivo and nova empresa cells and sections, and the alvo and avaliação
            // sections, are not reset here, so they keep any earlier instance.
            ButtonSave = null;
            ButtonPhoto = null;
            ButtonCancel = null;

            TextCellAtividade = null;
            DatePickerData = null;
            TimePickerCellHoraInicial = null;
            TimePickerCellHoraFinal = null;
            TableSectionAtividade = null;
            Table = null;

            TextCellFuncionario = null;
            TableSectionFuncionario = null;

            TextCellMef = null;
            TableSectionMef = null;

            TextCellAlvo = null;
            TextCellAvaliacao = null;

            TextCellLocalizacao = null;
            TableSectionLocalizacao = null;

            TextCellLocalizacaoSub = null;
            TableSectionLocalizacaoSub = null;

            TextCellLocalizacaoEspecifica = null;
            TableSectionLocalizacaoEspecifica = null;

            TextCellLocalizacaoDestino = null;
            TableSectionLocalizacaoDestino = null;

            TextCellLocalizacaoSubDestino = null;
            TableSectionLocalizacaoSubDestino = null;

            TextCellLocalizacaoEspecificaDestino = null;
            TableSectionLocalizacaoEspecificaDestino = null;

            TextCellCicloProdutivo = null;
            TableSectionCicloProdutivo = null;

            TextCellEstagio = null;
            TableSectionEstagio = null;

            TextCellLote = null;
            TableSectionLote = null;

            TextCellProduto = null;
            TableSectionProduto = null;

            TextCellObservacao = null;
            TableSectionObservacao = null;

            TextCellRequisicao = null;
            TableSectionRequisicao = null;

            #endregion atribui valor null em todos os objetos para forçar a sua recarga ao carregar a pagina

            // Each button shows a FontAwesome glyph string, which only renders with FontFamily set
            // to the same font. Cancel is drawn in red.
            ButtonSave = new ExtendedButton { Text = FontAwesome.Check, FontFamily = "FontAwesome", FontSize = 30 };
            ButtonPhoto = new ExtendedButton { Text = FontAwesome.Camera, FontFamily = "FontAwesome", FontSize = 30 };
            ButtonCancel = new ExtendedButton { Text = FontAwesome.Times, FontFamily = "FontAwesome", FontSize = 30, TextColor = Color.Red };

            #region Inicializa as "células" da TableView (não adiciona)

            //Atividade

            TextCellAtividade = new ExtendedTextCell();
            // The path is resolved against the cell's BindingContext, so the cell shows the
            // Descricao of the entry's Atividade.
            TextCellAtividade.SetBinding(TextCell.TextProperty, "Atividade.Descricao");

            //Datas

            DatePickerData = new ExtendedViewCellDate();
            // TwoWay, so a date picked by the user is written back to DataInicial, not only read
            // from it.
            DatePickerData.DatePicker.SetBinding(DatePicker.DateProperty, "DataInicial", BindingMode.TwoWay);

            TimePickerCellHoraInicial = new ExtendedViewCellTime(AppResources.HoraInicial);
            // Also TwoWay. The time chosen is written back to HoraInicial.
            TimePickerCellHoraInicial.TimePicker.SetBinding(TimePicker.TimeProperty, "HoraInicial", BindingMode.TwoWay);

            TimePickerCellHoraFinal = new ExtendedViewCellTime(AppResources.HoraFinal);
            TimePickerCellHoraFinal.TimePicker.SetBinding(TimePicker.TimeProperty, "HoraFinal", BindingMode.TwoWay);
            // Focusing the picker is enough to mark the final time as informed, even if the user
            // leaves the value unchanged.
            TimePickerCellHoraFinal.TimePicker.Focused += TimePickerCellHoraFinalOnTapped;

            // The date and time cells are created but not placed in any section here. This section
            // holds only the activity cell.
            TableSectionAtividade = new TableSection(AppResources.TableTitleAtividade) { TextCellAtividade };

            #endregion Inicializa as "células" da TableView (não adiciona)

            // CreateRootForTableView reads TableSectionAtividade, so the table must be built after
            // that section exists.
            Table = new ExtendedTableView
            {
                Root = CreateRootForTableView(),
                GroupHeaderTextColor = Color.FromHex(Constants.Color.Primary),
                GroupHeaderDividerColor = Color.FromHex(Constants.Color.Primary),
                GroupHeaderBackGroundColor = Color.Transparent,
                GroupHeaderTextSize = 19
            };

            // A planning entry gets only the save button. Any other entry gets cancel, photo and
            // save, in that order.
            var bottomNavigation = AtividadeLancamento.LancamentoPlanejamento ? new BottomNavigation(ButtonSave) : new BottomNavigation(ButtonCancel, ButtonPhoto, ButtonSave);

            // The table and the button bar are stacked vertically, and both fill the page.
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    Table,
                    bottomNavigation
                }
            };

            #region Subscribe

            // Removing each handler before adding it keeps at most one subscription per handler on
            // each control.
            TextCellAtividade.Tapped -= TextCellAtividade_Tapped;
            TextCellAtividade.Tapped += TextCellAtividade_Tapped;

            ButtonSave.Clicked -= ButtonSave_Clicked;
            ButtonSave.Clicked += ButtonSave_Clicked;

            ButtonPhoto.Clicked -= ButtonPhoto_Clicked;
            ButtonPhoto.Clicked += ButtonPhoto_Clicked;

            ButtonCancel.Clicked -= ButtonCancel_Clicked;
            ButtonCancel.Clicked += ButtonCancel_Clicked;

            #endregion Subscribe
        }

        /// <summary>
        /// Handler for the final-time picker's Focused event, despite its name. Its only effect is
        /// the flag below.
        /// </summary>
        private void TimePickerCellHoraFinalOnTapped(object sender, EventArgs e)
        {
            _horaFinalInformada = true;
        }

        /// <summary>
        /// inicializa o Root da TableView com as células exibidas inicialmente
        /// </summary>
        private TableRoot CreateRootForTableView()
        {

            return new TableRoot
            {
                TableSectionAtividade
            };
        }

        /// <summary>
        /// Inserts tableSection so that it ends up at position index. The old sections are split at
        /// index and re-added around the new one in a fresh TableRoot. Example: a root of [A, B, C]
        /// with index 1 becomes [A, X, B, C]. With index 0 the section goes first, and with index
        /// at or past the count it goes last.
        /// </summary>
        private Task TableAddSectionAt(int index, TableSection tableSection)
        {
            // The old root is kept here so its sections can still be read after Table.Root is
            // replaced.
            var oldRoot = Table.Root;

            // The table is given a new, empty root object instead of having the old one changed in
            // place.
            Table.Root = null;
            Table.Root = new TableRoot();

            var tableRootIndexFirstHalf = new TableRoot();
            var tableRootIndexSecondtHalf = new TableRoot();

            // The conditions i < index and i >= index are complementary, so each old section lands
            // in exactly one half and keeps its relative order.
            for (var i = 0; i < oldRoot.Count; i++)
            {
                var s = oldRoot[i];

                if (i < index)
                    tableRootIndexFirstHalf.Add(s);

                if (i >= index)
                    tableRootIndexSecondtHalf.Add(s);
            }

            foreach (var s in tableRootIndexFirstHalf)
            {
                Table.Root.Add(s);
            }

            // The new section goes between the two halves.
            Table.Root.Add(tableSection);

            foreach (var s in tableRootIndexSecondtHalf)
            {
                Table.Root.Add(s);
            }
            // All the work is already done synchronously, so an already completed task is
            // returned.
            return Task.FromResult(0);
        }

        #endregion Init
    }
}
