/*
 * Creates and removes the local database tables by calling CreateTable or DropTable on a fixed set
 * of injected repositories, one after another. The constructor stores 42 repository interfaces in
 * readonly fields, and CreateTables and DropTables both reach every one of them. Adding a table
 * therefore needs a field, a constructor parameter, an assignment and a call in each method. One
 * flag, lancamentos, decides whether the ten repositories grouped under it are included; the other
 * 32 run on every call. All work runs synchronously on the calling thread, and both methods return
 * a task that is already complete.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    /// <summary>
    /// Holds no state apart from the injected repositories. Each public method is a straight run of
    /// calls with one branch, the lancamentos check, so the order written here is the order in
    /// which the repositories are called.
    /// </summary>
    public class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Protected and readonly, so derived classes can read it and only a constructor can set
        /// it.
        /// </summary>
        protected readonly SQLite.SQLiteConnection _connection;

        /// <summary>
        /// One field per table, 42 in all, and both CreateTables and DropTables read each of them.
        /// </summary>
        private readonly IRepositoryAlvo _repositoryAlvo;
        private readonly IAlvoAvaliacaoRepository _repositoryAlvoAvaliacao;
        private readonly IAtividadeRepository _repositoryAtividade;
        private readonly IAtividadeFuncionarioRepository _repositoryAtividadeFuncionario;
        private readonly IAtividadeMefRepository _atividadeMefRepository;
        private readonly IAtividadeGrupoRepository _atividadeGrupoRepository;
        private readonly IAtividadeGrupoFuncionarioRepository _atividadeGrupoFuncionarioRepository;
        private readonly IAtividadeGrupoMefRepository _atividadeGrupoMefRepository;
        private readonly IAtividadeLancamentoRepository _atividadeLancamentoRepository;
        private readonly IAtividadeLancamentoFuncionarioRepository _atividadeLancamentoFuncionarioRepository;
        private readonly IAtividadeLancamentoLocalizacaoRepository _atividadeLancamentoLocalizacaoRepository;
        private readonly IAtividadeLancamentoLoteRepository _atividadeLancamentoLoteRepository;
        private readonly IAtividadeLancamentoMefRepository _atividadeLancamentoMefRepository;
        private readonly IAtividadeLancamentoProdutoRepository _atividadeLancamentoProdutoRepository;
        private readonly ICicloProdutivoRepository _cicloProdutivoRepository;
        private readonly ICicloProdutivoProdutoRepository _cicloProdutivoProdutoRepository;
        private readonly IDescarteMotivoRepository _descarteMotivoRepository;
        private readonly IEmpresaRepository _empresaRepository;
        private readonly IEstagioRepository _estagioRepository;
        private readonly IFuncionarioRepository _funcionarioRepository;
        private readonly ILocalizacaoRepository _localizacaoRepository;
        private readonly ILocalizacaoEspecificaRepository _localizacaoEspecificaRepository;
        private readonly ILocalizacaoSubRepository _localizacaoSubRepository;
        private readonly ILoteRepository _loteRepository;
        private readonly ILoteLocalizacaoRepository _loteLocalizacaoRepository;
        private readonly IMefRepository _mefRepository;
        private readonly IProdutoRepository _produtoRepository;
        private readonly IProdutoPorAtividadeRepository _produtoPorAtividadeRepository;
        private readonly IProdutoComposicaoRepository _produtoComposicaoRepository;
        private readonly IProdutoResultadoColheitaRepository _produtoResultadoColheitaRepository;
        private readonly ISituacaoRepository _situacaoRepository;
        private readonly IStatusRepository _statusRepository;
        private readonly ILoteHistoricoRepository _loteHistoricoRepository;
        private readonly IPlanejamentoRepository _planejamentoRepository;
        private readonly IImageRepository _imageRepository;
        private readonly IRequisicaoRepository _requisicaoRepository;
        private readonly IColunasPersonalizadasRepository _colunasPersonalizadasRepository;
        private readonly IAtividadeLancamentoColunasPersonalizadasRepository _atividadeLancamentoColunasPersonalizadasRepository;
        private readonly IPermissaoRepository _permissaoRepository;
        private readonly IAtividadeLancamentoQrCodeRepository _atividadeLancamentoQrCodeRepository;
        private readonly IOrdemProducaoRepository _ordemProducaoRepository;
        private readonly IProdutoComercialRepository _produtoComercialRepository;

        /// <summary>
        /// Repositories arrive by interface, so a caller or a test can pass any implementation. The
        /// assignments below go by name, so their order does not have to match the parameter order.
        /// A new repository must be both declared here and assigned; otherwise its field stays null
        /// and the first method call that reaches it throws NullReferenceException.
        /// </summary>
        public DatabaseService(ISqlService sqlService,
                               IRepositoryAlvo repositoryAlvo,
                               IAlvoAvaliacaoRepository repositoryAlvoAvaliacao,
                               IAtividadeRepository repositoryAtividade,
                               IAtividadeFuncionarioRepository repositoryAtividadeFuncionario,
                               IAtividadeMefRepository atividadeMefRepository,
                               IAtividadeGrupoRepository atividadeGrupoRepository,
                               IAtividadeGrupoFuncionarioRepository atividadeGrupoFuncionarioRepository,
                               IAtividadeGrupoMefRepository atividadeGrupoMefRepository,
                               IAtividadeLancamentoRepository atividadeLancamentoRepository,
                               IAtividadeLancamentoLocalizacaoRepository atividadeLancamentoLocalizacaoRepository,
                               IAtividadeLancamentoFuncionarioRepository atividadeLancamentoFuncionarioRepository,
                               IAtividadeLancamentoLoteRepository atividadeLancamentoLoteRepository,
                               IAtividadeLancamentoMefRepository atividadeLancamentoMefRepository,
                               IAtividadeLancamentoProdutoRepository atividadeLancamentoProdutoRepository,
                               ICicloProdutivoRepository cicloProdutivoRepository,
                               ICicloProdutivoProdutoRepository cicloProdutivoProdutoRepository,
                               IDescarteMotivoRepository descarteMotivoRepository,
                               IEmpresaRepository empresaRepository,
                               IEstagioRepository estagioRepository,
                               IFuncionarioRepository funcionarioRepository,
                               ILocalizacaoRepository localizacaoRepository,
                               ILocalizacaoEspecificaRepository localizacaoEspecificaRepository,
                               ILocalizacaoSubRepository localizacaoSubRepository,
                               ILoteRepository loteRepository,
                               ILoteLocalizacaoRepository loteLocalizacaoRepository,
                               IMefRepository mefRepository,
                               IProdutoRepository produtoRepository,
                               IProdutoPorAtividadeRepository produtoPorAtividadeRepository,
                               IProdutoComposicaoRepository produtoComposicaoRepository,
                               IProdutoResultadoColheitaRepository produtoResultadoColheitaRepository,
                               ISituacaoRepository situacaoRepository,
                               IStatusRepository statusRepository,
                               ILoteHistoricoRepository loteHistoricoRepository,
                               IPlanejamentoRepository planejamentoRepository,
                               IImageRepository imageRepository,
                               IRequisicaoRepository requisicaoRepository,
                               IColunasPersonalizadasRepository colunasPersonalizadasRepository,
                               IAtividadeLancamentoColunasPersonalizadasRepository atividadeLancamentoColunasPersonalizadasRepository,
                               IPermissaoRepository permissaoRepository,
                               IAtividadeLancamentoQrCodeRepository atividadeLancamentoQrCodeRepository,
                               IOrdemProducaoRepository ordemProducaoRepository,
                               IProdutoComercialRepository produtoComercialRepository)
        {
            // Each parameter is copied into its field without a null check. A null repository only
            // shows up later, when CreateTables or DropTables reaches it.
            _repositoryAlvo = repositoryAlvo;
            _repositoryAlvoAvaliacao = repositoryAlvoAvaliacao;
            _repositoryAtividade = repositoryAtividade;
            _repositoryAtividadeFuncionario = repositoryAtividadeFuncionario;
            _atividadeMefRepository = atividadeMefRepository;
            _atividadeGrupoRepository = atividadeGrupoRepository;
            _atividadeGrupoFuncionarioRepository = atividadeGrupoFuncionarioRepository;
            _atividadeGrupoMefRepository = atividadeGrupoMefRepository;
            _atividadeLancamentoRepository = atividadeLancamentoRepository;
            _atividadeLancamentoLocalizacaoRepository = atividadeLancamentoLocalizacaoRepository;
            _atividadeLancamentoFuncionarioRepository = atividadeLancamentoFuncionarioRepository;
            _atividadeLancamentoLoteRepository = atividadeLancamentoLoteRepository;
            _atividadeLancamentoMefRepository = atividadeLancamentoMefRepository;
            _atividadeLancamentoProdutoRepository = atividadeLancamentoProdutoRepository;
            _cicloProdutivoRepository = cicloProdutivoRepository;
            _cicloProdutivoProdutoRepository = cicloProdutivoProdutoRepository;
            _descarteMotivoRepository = descarteMotivoRepository;
            _empresaRepository = empresaRepository;
            _estagioRepository = estagioRepository;
            _funcionarioRepository = funcionarioRepository;
            _localizacaoRepository = localizacaoRepository;
            _localizacaoEspecificaRepository = localizacaoEspecificaRepository;
            _localizacaoSubRepository = localizacaoSubRepository;
            _loteRepository = loteRepository;
            _loteLocalizacaoRepository = loteLocalizacaoRepository;
            _mefRepository = mefRepository;
            _produtoRepository = produtoRepository;
            _produtoComposicaoRepository = produtoComposicaoRepository;
            _produtoResultadoColheitaRepository = produtoResultadoColheitaRepository;
            _situacaoRepository = situacaoRepository;
            _statusRepository = statusRepository;
            _loteHistoricoRepository = loteHistoricoRepository;
            _planejamentoRepository = planejamentoRepository;
            _imageRepository = imageRepository;
            _requisicaoRepository = requisicaoRepository;
            _colunasPersonalizadasRepository = colunasPersonalizadasRepository;
            _atividadeLancamentoColunasPersonalizadasRepository = atividadeLancamentoColunasPersonalizadasRepository;
            _permissaoRepository = permissaoRepository;
            _atividadeLancamentoQrCodeRepository = atividadeLancamentoQrCodeRepository;
            _produtoPorAtividadeRepository = produtoPorAtividadeRepository;
            _ordemProducaoRepository = ordemProducaoRepository;
            _produtoComercialRepository = produtoComercialRepository;
        }

        /// <summary>
        /// Calls CreateTable on each repository in the order written and returns only after the
        /// last one. Because nothing is awaited, an exception from any call is thrown straight to
        /// the caller, not stored in the returned task. Repositories called before the failure have
        /// already run, and none after it runs. For example, if the third call (the activity
        /// repository) throws, the two target repositories have run and nothing past the third
        /// does. The default of true reaches all 42 repositories.
        /// </summary>
        public Task CreateTables(bool lancamentos = true)
        {
            // The target, activity, activity-group, planning and custom-column repositories are
            // handled before the guarded block, here and in DropTables alike.
            _repositoryAlvo.CreateTable();
            _repositoryAlvoAvaliacao.CreateTable();
            _repositoryAtividade.CreateTable();
            _repositoryAtividadeFuncionario.CreateTable();
            _atividadeMefRepository.CreateTable();
            _atividadeGrupoMefRepository.CreateTable();
            _atividadeGrupoRepository.CreateTable();
            _atividadeGrupoFuncionarioRepository.CreateTable();
            _atividadeGrupoMefRepository.CreateTable();
            _planejamentoRepository.CreateTable();
            _colunasPersonalizadasRepository.CreateTable();

            // With false, none of the ten repositories in this block is called, which matches
            // DropTables(false) leaving the same ten alone. For example, DropTables(false)
            // followed by CreateTables(false) drops and recreates the other 32 tables and never
            // calls into these ten.
            if (lancamentos)
            {
                _loteHistoricoRepository.CreateTable();
                _imageRepository.CreateTable();
                _atividadeLancamentoColunasPersonalizadasRepository.CreateTable();
                _atividadeLancamentoRepository.CreateTable();
                _atividadeLancamentoLocalizacaoRepository.CreateTable();
                _atividadeLancamentoFuncionarioRepository.CreateTable();
                _atividadeLancamentoLoteRepository.CreateTable();
                _atividadeLancamentoMefRepository.CreateTable();
                _atividadeLancamentoProdutoRepository.CreateTable();
                _atividadeLancamentoQrCodeRepository.CreateTable();
            }

            // These 22 repositories run whatever the flag is.
            _cicloProdutivoRepository.CreateTable();
            _cicloProdutivoProdutoRepository.CreateTable();
            _descarteMotivoRepository.CreateTable();
            _empresaRepository.CreateTable();
            _estagioRepository.CreateTable();
            _funcionarioRepository.CreateTable();
            _localizacaoRepository.CreateTable();
            _localizacaoEspecificaRepository.CreateTable();
            _localizacaoSubRepository.CreateTable();
            _loteRepository.CreateTable();
            _loteLocalizacaoRepository.CreateTable();
            _mefRepository.CreateTable();
            _produtoRepository.CreateTable();
            _produtoPorAtividadeRepository.CreateTable();
            _produtoComposicaoRepository.CreateTable();
            _produtoResultadoColheitaRepository.CreateTable();
            _situacaoRepository.CreateTable();
            _statusRepository.CreateTable();
            _requisicaoRepository.CreateTable();
            _permissaoRepository.CreateTable();
            _ordemProducaoRepository.CreateTable();
            _produtoComercialRepository.CreateTable();

            // Task.FromResult(0) is an already-completed Task<int> returned as a plain Task. An
            // await on it continues at once, because every CreateTable call has finished by this
            // point.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Mirror of CreateTables: drops every local table synchronously and returns a completed
        /// task. With false, the tables of what the device records (the entries with their QR
        /// codes and custom-column values, the photos, the lot notes) and their rows are kept
        /// while everything else is removed.
        /// </summary>
        public Task DropTables(bool lancamentos = true)
        {
            // The same sequence as CreateTables, with DropTable in place of CreateTable. If one
            // call throws, the tables dropped before it are already gone, those after it are
            // untouched, and the exception reaches the caller directly instead of through the
            // task.
            _repositoryAlvo.DropTable();
            _repositoryAlvoAvaliacao.DropTable();
            _repositoryAtividade.DropTable();
            _atividadeMefRepository.DropTable();
            _repositoryAtividadeFuncionario.DropTable();
            _atividadeGrupoRepository.DropTable();
            _atividadeGrupoFuncionarioRepository.DropTable();
            _atividadeGrupoMefRepository.DropTable();
            _planejamentoRepository.DropTable();
            _colunasPersonalizadasRepository.DropTable();

            // What the device records sits under this guard: the entry tables, their QR code and
            // custom-column values, the photos and the lot notes.
            if (lancamentos)
            {
                _loteHistoricoRepository.DropTable();
                _imageRepository.DropTable();
                _atividadeLancamentoColunasPersonalizadasRepository.DropTable();
                _atividadeLancamentoRepository.DropTable();
                _atividadeLancamentoLocalizacaoRepository.DropTable();
                _atividadeLancamentoFuncionarioRepository.DropTable();
                _atividadeLancamentoLoteRepository.DropTable();
                _atividadeLancamentoMefRepository.DropTable();
                _atividadeLancamentoProdutoRepository.DropTable();
                _atividadeLancamentoQrCodeRepository.DropTable();
            }

            // Unconditional: these 22 are dropped on every call, so their rows are lost even when
            // lancamentos is false.
            _cicloProdutivoRepository.DropTable();
            _cicloProdutivoProdutoRepository.DropTable();
            _descarteMotivoRepository.DropTable();
            _empresaRepository.DropTable();
            _estagioRepository.DropTable();
            _funcionarioRepository.DropTable();
            _localizacaoRepository.DropTable();
            _localizacaoEspecificaRepository.DropTable();
            _localizacaoSubRepository.DropTable();
            _loteRepository.DropTable();
            _loteLocalizacaoRepository.DropTable();
            _mefRepository.DropTable();
            _produtoRepository.DropTable();
            _produtoPorAtividadeRepository.DropTable();
            _produtoComposicaoRepository.DropTable();
            _produtoResultadoColheitaRepository.DropTable();
            _situacaoRepository.DropTable();
            _statusRepository.DropTable();
            _requisicaoRepository.DropTable();
            _permissaoRepository.DropTable();
            _ordemProducaoRepository.DropTable();
            _produtoComercialRepository.DropTable();
            // As in CreateTables, the work is finished before this line, so awaiting the result
            // adds no asynchrony.
            return Task.FromResult(0);
        }
    }
}
