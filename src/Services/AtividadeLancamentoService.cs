/*
 * Builds, saves, deletes and uploads activity launch records, each made of one main row plus
 * several kinds of child rows keyed by the launch id. The read methods load rows from the launch
 * repository, then call each child service in turn to fill the DTO's collections, and also set the
 * activity, the company number and the culture. SaveAtividadeLancamento writes the main row and
 * then, for each kind of child, clears the launch's existing rows and upserts the DTO's current
 * ones. The delete methods clear the same child kinds plus the linked images. Upload and the
 * online sync check go through the API service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AutoMapper;
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Utilities.Helpers;
using AtividadeLancamento = FENLEVIA.App.Models.Data.AtividadeLancamento;

namespace FENLEVIA.App.Services
{
    public class AtividadeLancamentoService : IAtividadeLancamentoService
    {
        private readonly IAtividadeLancamentoRepository _atividadeLancamentoRepository;
        /// <summary>
        /// Each of these child services holds one kind of row linked to a launch by its id; this
        /// class loads, rewrites and deletes them together so a launch stays consistent across
        /// them.
        /// </summary>
        private readonly IAtividadeLancamentoLocalizacaoService _atividadeLancamentoLocalizacaoService;
        private readonly IAtividadeLancamentoFuncionarioService _atividadeLancamentoFuncionarioService;
        private readonly IAtividadeLancamentoMefService _atividadeLancamentoMefService;
        private readonly IAtividadeLancamentoQrCodeService _atividadeLancamentoQrCodeService;
        private readonly IAtividadeLancamentoLoteService _atividadeLancamentoLoteService;
        private readonly IAtividadeLancamentoProdutoService _atividadeLancamentoProdutoService;
        private readonly IAtividadeLancamentoColunaPersonalizadaService _atividadeLancamentoColunaPersonalizadaService;
        private readonly IAtividadeService _atividadeService;
        private readonly IImageService _imageService;
        private readonly IApiService _apiService;
        private readonly ILocalizeService _localizeService;
        /// <summary>
        /// Supplies EmpresaId, which the read methods parse into each DTO's Empresa number.
        /// </summary>
        private readonly IAuthService _authService;

        public AtividadeLancamentoService(
            IAtividadeLancamentoRepository atividadeLancamentoRepository,
            IAtividadeLancamentoLocalizacaoService atividadeLancamentoLocalizacaoService,
            IAtividadeLancamentoFuncionarioService atividadeLancamentoFuncionarioService,
            IAtividadeLancamentoMefService atividadeLancamentoMefService,
            IAtividadeLancamentoLoteService atividadeLancamentoLoteService,
            IAtividadeLancamentoProdutoService atividadeLancamentoProdutoService,
            IAtividadeLancamentoColunaPersonalizadaService atividadeLancamentoColunaPersonalizadaService,
            IAtividadeLancamentoQrCodeService atividadeLancamentoQrCodeService,
            IAtividadeService atividadeService,
            IImageService imageService,
            IApiService apiService,
            ILocalizeService localizeService,
            IAuthService authService)
        {
            _atividadeLancamentoRepository = atividadeLancamentoRepository;
            _atividadeLancamentoLocalizacaoService = atividadeLancamentoLocalizacaoService;
            _atividadeLancamentoFuncionarioService = atividadeLancamentoFuncionarioService;
            _atividadeLancamentoMefService = atividadeLancamentoMefService;
            _atividadeLancamentoLoteService = atividadeLancamentoLoteService;
            _atividadeLancamentoProdutoService = atividadeLancamentoProdutoService;
            _atividadeLancamentoColunaPersonalizadaService = atividadeLancamentoColunaPersonalizadaService;
            _atividadeLancamentoQrCodeService = atividadeLancamentoQrCodeService;
            _atividadeService = atividadeService;
            _imageService = imageService;
            _apiService = apiService;
            _localizeService = localizeService;
            _authService = authService;
        }

        #region BaseService

        public Task InsertAsync(AtividadeLancamento model)
        {
            return _atividadeLancamentoRepository.InsertAsync(model);
        }

        public Task UpdateAsync(AtividadeLancamento model)
        {
            return _atividadeLancamentoRepository.UpdateAsync(model);
        }

        public async Task UpsertAsync(AtividadeLancamento model)
        {
            await _atividadeLancamentoRepository.UpsertAsync(model);
        }

        public Task<AtividadeLancamento> GetByIdAsync(string id)
        {
            return _atividadeLancamentoRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(AtividadeLancamento model)
        {
            return _atividadeLancamentoRepository.DeleteAsync(model);
        }

        public Task DeleteOldAsync(IEnumerable<AtividadeLancamento> localList, IEnumerable<AtividadeLancamento> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Replaces only the main launch table with the given list, deleting everything before
        /// inserting; child rows held by the other services are not touched here.
        /// </summary>
        public async Task Populate(IEnumerable<AtividadeLancamento> list)
        {
            await _atividadeLancamentoRepository.DeleteAllAsync();
            await _atividadeLancamentoRepository.InsertAllAsync(list);
        }

        #endregion

        #region GetAll

        /// <summary>
        /// Returns null without calling any child service when no launch has this id. Otherwise it
        /// fills every related collection through sequential awaits, nine service calls in all, so
        /// the result is a complete launch that can be edited and saved again.
        /// </summary>
        public async Task<AtividadeLancamentoDTO> GetFullByIdAsync(string id)
        {
            var atividadeLancamento = await _atividadeLancamentoRepository.GetFullByIdAsync(id);

            if (atividadeLancamento != null)
            {
                // An empty or null EmpresaId gives company 1; otherwise Convert.ToInt32 parses it,
                // e.g. "7" gives 7, and a non-numeric value throws FormatException.
                atividadeLancamento.Empresa = string.IsNullOrEmpty(_authService.EmpresaId) ? 1 : Convert.ToInt32(_authService.EmpresaId); 

                // Loading the activity here matters because SaveAtividadeLancamento reads
                // o.Atividade.InformarMovimento when it writes lots.
                atividadeLancamento.Atividade = await _atividadeService.GetByIdAsync(atividadeLancamento.IdAtividade);
                atividadeLancamento.AtividadeLancamentoLocalizacao = await _atividadeLancamentoLocalizacaoService.GetFullByAtividadeLancamentoAsync(id);

                var funcionarios = await _atividadeLancamentoFuncionarioService.GetFullByAtividadeLancamentoAsync(id);
                atividadeLancamento.AtividadeLancamentoFuncionarios = funcionarios.ToExtendedList();

                var mefs = await _atividadeLancamentoMefService.GetFullByAtividadeLancamentoAsync(id);
                atividadeLancamento.AtividadeLancamentoMefs = mefs.ToExtendedList();

                // Custom columns are looked up by both the launch id and its activity id, unlike
                // the other child kinds, which take only the launch id.
                var atividadeLancamentoColunaPersonalizada = await _atividadeLancamentoColunaPersonalizadaService.GetFullByAtividadeLancamentoAsync(id, atividadeLancamento.IdAtividade);
                atividadeLancamento.AtividadeLancamentoColunasPersonalizadas = atividadeLancamentoColunaPersonalizada.ToExtendedList();

                var atividadeLancamentoLote = await _atividadeLancamentoLoteService.GetFullByAtividadeLancamentoAsync(id);
                atividadeLancamento.AtividadeLancamentoLotes = atividadeLancamentoLote.ToExtendedList();

                var atividadeLancamentoProduto = await _atividadeLancamentoProdutoService.GetFullByAtividadeLancamentoAsync(id);
                atividadeLancamento.AtividadeLancamentoProdutos = atividadeLancamentoProduto.ToExtendedList();

                var image = await _imageService.GetByIdVinculoAsync(id);
                atividadeLancamento.Images = image.ToExtendedList();

                // Culture comes from the current culture at load time, not from storage, so two
                // loads under different cultures give different values.
                atividadeLancamento.Culture = _localizeService.GetCurrentCultureInfo();
                
                var atividadeLancamentoQrCodes = await _atividadeLancamentoQrCodeService.GetFullByAtividadeLancamentoAsync(id);
                atividadeLancamento.AtividadeLancamentoQrCodes = atividadeLancamentoQrCodes.ToExtendedList();
            }

            return atividadeLancamento;
        }

        public Task<IEnumerable<AtividadeLancamento>> GetAllAsync()
        {
            return _atividadeLancamentoRepository.GetAllAsync();
        }

        /// <summary>
        /// The repository result is turned into a list once, so the objects filled in the loop are
        /// the same objects that are returned. Each launch costs nine more awaited calls, so N
        /// launches make 1 + 9N service calls in sequence.
        /// </summary>
        public async Task<IEnumerable<AtividadeLancamentoDTO>> GetFullAllAsync(bool onlyHasIdJob = false)
        {
            var atividadeLancamentoDtos = (await _atividadeLancamentoRepository.GetFullAllAsync(onlyHasIdJob)).ToList();

            foreach (var atividadeLancamento in atividadeLancamentoDtos)
            {
                // The company number is recomputed for every item by the same rule as in
                // GetFullByIdAsync: an empty EmpresaId gives 1.
                atividadeLancamento.Empresa = string.IsNullOrEmpty(_authService.EmpresaId) ? 1 : Convert.ToInt32(_authService.EmpresaId);

                atividadeLancamento.Atividade = await _atividadeService.GetByIdAsync(atividadeLancamento.IdAtividade);
                atividadeLancamento.AtividadeLancamentoLocalizacao = await _atividadeLancamentoLocalizacaoService.GetFullByAtividadeLancamentoAsync(atividadeLancamento.Id);

                var funcionarios = await _atividadeLancamentoFuncionarioService.GetFullByAtividadeLancamentoAsync(atividadeLancamento.Id);
                atividadeLancamento.AtividadeLancamentoFuncionarios = funcionarios.ToExtendedList();

                var mefs = await _atividadeLancamentoMefService.GetFullByAtividadeLancamentoAsync(atividadeLancamento.Id);
                atividadeLancamento.AtividadeLancamentoMefs = mefs.ToExtendedList();

                var atividadeLancamentoColunaPersonalizada = await _atividadeLancamentoColunaPersonalizadaService.GetFullByAtividadeLancamentoAsync(atividadeLancamento.Id, atividadeLancamento.IdAtividade);
                atividadeLancamento.AtividadeLancamentoColunasPersonalizadas = atividadeLancamentoColunaPersonalizada.ToExtendedList();

                var atividadeLancamentoLote = await _atividadeLancamentoLoteService.GetFullByAtividadeLancamentoAsync(atividadeLancamento.Id);
                atividadeLancamento.AtividadeLancamentoLotes = atividadeLancamentoLote.ToExtendedList();

                var atividadeLancamentoProduto = await _atividadeLancamentoProdutoService.GetFullByAtividadeLancamentoAsync(atividadeLancamento.Id);
                atividadeLancamento.AtividadeLancamentoProdutos = atividadeLancamentoProduto.ToExtendedList();

                var image = await _imageService.GetByIdVinculoAsync(atividadeLancamento.Id);
                atividadeLancamento.Images = image.ToExtendedList();

                atividadeLancamento.Culture = _localizeService.GetCurrentCultureInfo();

                var atividadeLancamentoQrCodes = await _atividadeLancamentoQrCodeService.GetFullByAtividadeLancamentoAsync(atividadeLancamento.Id);
                atividadeLancamento.AtividadeLancamentoQrCodes = atividadeLancamentoQrCodes.ToExtendedList();
            }

            return atividadeLancamentoDtos;
        }

        /// <summary>
        /// Passes top and lastId to the repository and returns its DTOs as they are; this method
        /// fills no child collections itself.
        /// </summary>
        public Task<IEnumerable<AtividadeLancamentoDTO>> GetPagedAsync(int top, int lastId = 0)
        {
            return _atividadeLancamentoRepository.GetPagedAsync(top, lastId);
        }

        #endregion

        /// <summary>
        /// Maps the DTO to the main entity and upserts it. Then, for each child kind, it deletes
        /// the launch's stored rows before upserting the DTO's items, so the stored children end up
        /// matching the DTO and removed items disappear. This method does not undo steps that have
        /// already finished when a later one fails. Any exception is logged and then rethrown.
        /// </summary>
        public async Task SaveAtividadeLancamento(AtividadeLancamentoDTO o)
        {
            try
            {
                var atividadeLancamento = Mapper.Map<AtividadeLancamentoDTO, AtividadeLancamento>(o);
                await _atividadeLancamentoRepository.UpsertAsync(atividadeLancamento);

                // The location is optional and is not cleared first, so when the DTO has none, any
                // stored location row for this launch stays as it is.
                if (o.AtividadeLancamentoLocalizacao != null)
                {
                    // The id is set on the caller's DTO before mapping so that the mapped entity
                    // carries the launch id; the caller's object is changed as a side effect.
                    o.AtividadeLancamentoLocalizacao.IdAtividadeLancamento = o.Id;
                    await _atividadeLancamentoLocalizacaoService.UpsertAsync(
                        Mapper.Map<AtividadeLancamentoLocalizacaoDTO,AtividadeLancamentoLocalizacao>(o.AtividadeLancamentoLocalizacao));
                }

                await _atividadeLancamentoFuncionarioService.DeleteByAtividadeLancamento(o.Id);
                // These collections are enumerated without a null check, so each must be non-null;
                // an empty one still clears the old rows through the delete above.
                foreach (var f in o.AtividadeLancamentoFuncionarios)
                {
                    f.IdAtividadeLancamento = o.Id;
                    // Each worker row takes the launch's DataInicial, overwriting any value it
                    // carried.
                    f.DataInicial = o.DataInicial;
                    await _atividadeLancamentoFuncionarioService.UpsertAsync(Mapper.Map<AtividadeLancamentoFuncionarioDTO, AtividadeLancamentoFuncionario>(f));
                }

                await _atividadeLancamentoMefService.DeleteByAtividadeLancamento(o.Id);
                foreach (var m in o.AtividadeLancamentoMefs)
                {
                    m.IdAtividadeLancamento = o.Id;
                    m.DataInicial = o.DataInicial;
                    await _atividadeLancamentoMefService.UpsertAsync(Mapper.Map<AtividadeLancamentoMefDTO, AtividadeLancamentoMef>(m));
                }

                // Custom columns are cleared by launch and activity id together, matching how
                // GetFullByIdAsync reads them.
                await _atividadeLancamentoColunaPersonalizadaService.DeleteByAtividadeLancamento(o.Id, o.IdAtividade);
                foreach (var f in o.AtividadeLancamentoColunasPersonalizadas)
                {
                    f.IdAtividadeLancamento = o.Id;
                    await _atividadeLancamentoColunaPersonalizadaService.UpsertAsync(Mapper.Map<AtividadeLancamentoColunasPersonalizadasDTO, AtividadeLancamentoColunasPersonalizadas>(f));
                }

                await _atividadeLancamentoLoteService.DeleteByAtividadeLancamento(o.Id);
                foreach (var l in o.AtividadeLancamentoLotes)
                {
                    l.IdAtividadeLancamento = o.Id;
                    // Needs o.Atividade to be loaded. When the activity does not ask for movement
                    // input, both movement quantities copy the lot's quantity, e.g. QuantidadeLote 12
                    // gives QuantidadeMovimento 12 and QuantidadeMovimentoRecipiente 12.
                    if(!o.Atividade.InformarMovimento)
                    {
                        l.QuantidadeMovimento = l.QuantidadeLote;
                        l.QuantidadeMovimentoRecipiente = l.QuantidadeMovimento;
                    }
                    // The lot is mapped only after the quantity copy above, so the stored row
                    // carries the copied values.
                    await _atividadeLancamentoLoteService.UpsertAsync(Mapper.Map<AtividadeLancamentoLoteDTO, AtividadeLancamentoLote>(l));
                }

                await _atividadeLancamentoProdutoService.DeleteByAtividadeLancamento(o.Id);
                foreach (var p in o.AtividadeLancamentoProdutos)
                {
                    p.IdAtividadeLancamento = o.Id;
                    await _atividadeLancamentoProdutoService.UpsertAsync(Mapper.Map<AtividadeLancamentoProdutoDTO, AtividadeLancamentoProduto>(p));
                }

                await _atividadeLancamentoQrCodeService.DeleteByAtividadeLancamento(o.Id);
                // QR codes are upserted without a Mapper step because the items are already the
                // model type that the QR service takes.
                foreach (var q in o.AtividadeLancamentoQrCodes)
                {
                    q.IdAtividadeLancamento = o.Id;
                    await _atividadeLancamentoQrCodeService.UpsertAsync(q);
                }
            }
            catch (Exception e)
            {
                // Logs under this class's name, with the current method name as the subcategory;
                // the bare throw then rethrows the same exception with its stack trace intact.
                LogCrash(e, MethodBase.GetCurrentMethod().Name);
                throw;
            }
        }

        /// <summary>
        /// Sends the same list shape as SendApi but to the online endpoint; the returned
        /// CommandResult carries a sequence of ints from the API service.
        /// </summary>
        public async Task<CommandResult<IEnumerable<int>>> SendApiOnline(IEnumerable<AtividadeLancamentoDTO> list)
        {
            return await _apiService.SendAtividadeLancamentos(list, "atividades/lancamentosOnline");
        }

        public async Task<CommandResult<IEnumerable<int>>> SendApi(IEnumerable<AtividadeLancamentoDTO> list)
        {
            return await _apiService.SendAtividadeLancamentos(list, "atividades/lancamentosv3");
        }

        /// <summary>
        /// For each DTO, removes the main row, then each child kind and the images linked by the
        /// launch id, in sequence; an empty list makes no calls.
        /// </summary>
        public async Task DeleteOldAsync(IEnumerable<AtividadeLancamentoDTO> list)
        {
            foreach (var o in list)
            {
                await _atividadeLancamentoRepository.DeleteAsync(o.Id);
                await _atividadeLancamentoLocalizacaoService.DeleteByAtividadeLancamento(o.Id);
                await _atividadeLancamentoFuncionarioService.DeleteByAtividadeLancamento(o.Id);
                await _atividadeLancamentoMefService.DeleteByAtividadeLancamento(o.Id);
                await _atividadeLancamentoLoteService.DeleteByAtividadeLancamento(o.Id);
                await _atividadeLancamentoProdutoService.DeleteByAtividadeLancamento(o.Id);
                await _atividadeLancamentoQrCodeService.DeleteByAtividadeLancamento(o.Id);
                await _imageService.DeleteByIdVinculoAsync(o.Id);
            }
        }

        /// <summary>
        /// Removes one launch's main row, its child kinds and its linked images, in the same order
        /// as DeleteOldAsync uses for each item.
        /// </summary>
        public async Task DeleteFullAsync(AtividadeLancamentoDTO model)
        {
            await _atividadeLancamentoRepository.DeleteAsync(model.Id);
            await _atividadeLancamentoLocalizacaoService.DeleteByAtividadeLancamento(model.Id);
            await _atividadeLancamentoFuncionarioService.DeleteByAtividadeLancamento(model.Id);
            await _atividadeLancamentoMefService.DeleteByAtividadeLancamento(model.Id);
            await _atividadeLancamentoLoteService.DeleteByAtividadeLancamento(model.Id);
            await _atividadeLancamentoProdutoService.DeleteByAtividadeLancamento(model.Id);
            await _atividadeLancamentoQrCodeService.DeleteByAtividadeLancamento(model.Id);
            await _imageService.DeleteByIdVinculoAsync(model.Id);
        }

        /// <summary>
        /// Obtem a maior data de atividade via os lotes da tarefa atual
        /// </summary>
        /// <param name="lotes">Lotes separados por ponto e vírgula. ex: 1;2;3</param>
        /// <param name="idLancamento">Lancamento atual que está sendo registrado</param>
        /// <returns></returns>
        public async Task<DateTime> ObterMaiorDataAtividadeLotes(string lotes, string idLancamento)
        {
            // The semicolon-separated lot string and the current launch id are passed to the
            // repository unchanged.
            return await _atividadeLancamentoRepository.ObterMaiorDataAtividadeLotes(lotes, idLancamento);
        }

        /// <summary>
        /// Pega todas atividades finalizadas para tirar o unsynchronized da home
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<AtividadeLancamentoListItemDTO>> GetAllFinishedAsync(bool planejamento = false,
            bool onlyIsSyncOnline = false)
        {
            // Fills the same activity, location and child collections as GetFullAllAsync but loads
            // no images and sets no Culture. The items are mutated in place, so they are returned
            // exactly as the repository yielded them.
            var atividades = await _atividadeLancamentoRepository.GetAllFinishedAsync(planejamento, onlyIsSyncOnline);

            foreach (var atividadeLancamento in atividades)
            {
                atividadeLancamento.Empresa = string.IsNullOrEmpty(_authService.EmpresaId) ? 1 : Convert.ToInt32(_authService.EmpresaId);

                atividadeLancamento.Atividade = await _atividadeService.GetByIdAsync(atividadeLancamento.IdAtividade);
                atividadeLancamento.AtividadeLancamentoLocalizacao = await _atividadeLancamentoLocalizacaoService.GetFullByAtividadeLancamentoAsync(atividadeLancamento.Id);

                var funcionarios = await _atividadeLancamentoFuncionarioService.GetFullByAtividadeLancamentoAsync(atividadeLancamento.Id);
                atividadeLancamento.AtividadeLancamentoFuncionarios = funcionarios.ToExtendedList();

                var mefs = await _atividadeLancamentoMefService.GetFullByAtividadeLancamentoAsync(atividadeLancamento.Id);
                atividadeLancamento.AtividadeLancamentoMefs = mefs.ToExtendedList();

                var atividadeLancamentoColunaPersonalizada = await _atividadeLancamentoColunaPersonalizadaService.GetFullByAtividadeLancamentoAsync(atividadeLancamento.Id, atividadeLancamento.IdAtividade);
                atividadeLancamento.AtividadeLancamentoColunasPersonalizadas = atividadeLancamentoColunaPersonalizada.ToExtendedList();

                var atividadeLancamentoLote = await _atividadeLancamentoLoteService.GetFullByAtividadeLancamentoAsync(atividadeLancamento.Id);
                atividadeLancamento.AtividadeLancamentoLotes = atividadeLancamentoLote.ToExtendedList();

                var atividadeLancamentoProduto = await _atividadeLancamentoProdutoService.GetFullByAtividadeLancamentoAsync(atividadeLancamento.Id);
                atividadeLancamento.AtividadeLancamentoProdutos = atividadeLancamentoProduto.ToExtendedList();

                var atividadeLancamentoQrCodes = await _atividadeLancamentoQrCodeService.GetFullByAtividadeLancamentoAsync(atividadeLancamento.Id);
                atividadeLancamento.AtividadeLancamentoQrCodes = atividadeLancamentoQrCodes.ToExtendedList();
            }

            return atividades;
        }

        public async Task<bool> VerificaJaExisteAtividade(string lotes, string idLancamento, AtividadePadrao atividadePadrao)
        {
            return await _atividadeLancamentoRepository.VerificaJaExisteAtividade(lotes, idLancamento, atividadePadrao);
        }

        public async Task<IEnumerable<AtividadeLancamentoDTO>> GetByLotes(string lotes)
        {
            return await _atividadeLancamentoRepository.GetByLotes(lotes);
        }

        /// <summary>
        /// Runs synchronously and returns nothing to the caller.
        /// </summary>
        public void UpdateIdJob(string idAtividade, int? idJob)
        {
            _atividadeLancamentoRepository.UpdateIdJob(idAtividade, idJob);
        }

        public async Task<bool> CheckSyncPendingAtividadeLancamentoOnlineAsync()
        {
            return await _atividadeLancamentoRepository.CheckSyncPendingAtividadeLancamentoOnlineAsync();
        }

        /// <summary>
        /// Asks the API whether a launch id is already known online. The result is true only when
        /// the call is valid and its result is true, so a failed call reads as false.
        /// </summary>
        public async Task<bool> CheckAtividadeOnlineAlreadySynced(string atvId)
        {
            // The interpolation wraps a constant, so url is just the plain path; the id goes into
            // the separate query string below.
            var url = $"{"atividades/checkatividadebyid"}";
            var urlParams = $"?id={atvId}";

            var result = await _apiService.CallApiGet<bool>(url, urlParams);

            return result.IsValid && result.Result;
        }

        /// <summary>
        /// Passes the runtime type name as the category, so a derived class would log under its own
        /// name.
        /// </summary>
        public void LogCrash(Exception e, string subCategory)
        {
            Crash.Log(e, GetType().Name, subCategory);
        }
    }
}
