/*
 * Serves lots from local storage and from the remote API. Local reads return either Lote entities
 * or LoteDTO projections, with overloads that add an idEmpresa filter, a paged query keyed on a
 * last Id, and searches by lot number or by location text. Remote reads fetch a paged list from
 * "lotes" or a single lot by lot id and company. Populate replaces the local table, clearing it
 * before inserting.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
  public class LoteService : ILoteService
  {
    #region Propriedades
    private readonly ILoteRepository _loteRepository;
    private readonly IApiService _apiService;
    #endregion Propriedades

    public LoteService(ILoteRepository loteRepository, IApiService apiService)
    {
      _loteRepository = loteRepository;
      _apiService = apiService;
    }

    #region Insert, Update e Delete
    public async Task InsertAsync(Lote model) => await _loteRepository.InsertAsync(model);

    public async Task UpdateAsync(Lote model) => await _loteRepository.UpdateAsync(model);

    public async Task UpsertAsync(Lote model) => await _loteRepository.UpsertAsync(model);

    public async Task<Lote> GetByIdAsync(int id) => await _loteRepository.GetByIdAsync(id);

    public Task DeleteAsync(Lote model) => throw new NotImplementedException();

    public Task DeleteOldAsync(IEnumerable<Lote> localList, IEnumerable<Lote> list) => throw new NotImplementedException();
    #endregion Insert, Update e Delete

    #region Api
    /// <summary>
    /// The delete is awaited before the insert starts.
    /// </summary>
    public async Task Populate(System.Collections.Generic.IEnumerable<Lote> list)
    {
      await _loteRepository.DeleteAllAsync();
      await _loteRepository.InsertAllAsync(list);
    }
    #endregion Api

    #region GetFull
    public async Task<LoteDTO> GetFullByIdAsync(int id) => await _loteRepository.GetFullByIdAsync(id);

    public async Task<IEnumerable<LoteDTO>> GetFullByNLoteAsync(string nLote) => await _loteRepository.GetFullByNLoteAsync(nLote);

    public async Task<IEnumerable<Lote>> GetAllAsync() => await _loteRepository.GetAllAsync();

    /// <summary>
    /// Both GetFullAllAsync overloads return the repository task directly; the second narrows the
    /// set by idEmpresa.
    /// </summary>
    public Task<IEnumerable<LoteDTO>> GetFullAllAsync() => _loteRepository.GetFullAllAsync();

    public Task<IEnumerable<LoteDTO>> GetFullAllAsync(int idEmpresa) => _loteRepository.GetFullAllAsync(idEmpresa);

    /// <summary>
    /// The two flags and three location strings are forwarded in the same order, and the repository
    /// applies them.
    /// </summary>
    public async Task<IEnumerable<LoteDTO>> GetFullByLocalizacaoAsync(bool somentePermiteAtividade, bool plantio, string localizacao, string localizacaoSub, string localizacaoEspecifica)
      => await _loteRepository.GetFullByLocalizacaoAsync(somentePermiteAtividade, plantio, localizacao, localizacaoSub, localizacaoEspecifica);

    /// <summary>
    /// idEmpresa is the first parameter here but is passed last to the repository, after the three
    /// location strings; the other arguments keep their order.
    /// </summary>
    public async Task<IEnumerable<LoteDTO>> GetFullByLocalizacaoAsync(int idEmpresa, bool somentePermiteAtividade, bool plantio, string localizacao, string localizacaoSub, string localizacaoEspecifica)
      => await _loteRepository.GetFullByLocalizacaoAsync(somentePermiteAtividade, plantio, localizacao, localizacaoSub, localizacaoEspecifica, idEmpresa);

    /// <summary>
    /// lastId defaults to 0 for the first request; the repository decides how lastId and top bound
    /// each page.
    /// </summary>
    public async Task<IEnumerable<LoteDTO>> GetPagedAsync(int top, int lastId = 0) => await _loteRepository.GetPagedAsync(top, lastId);
    #endregion GetFull

    #region API

    /// <summary>
    /// Both ids are placed into the query string of the relative route, so idLote 12 and empresa 3
    /// give "lotes/getbyid?idLote=12&amp;empresa=3".
    /// </summary>
    public async Task<Lote> GetFullByIdAsyncFromAPI(int idLote, int empresa) => await _apiService.GetFromApi<Lote>($"lotes/getbyid?idLote={idLote}&empresa={empresa}");

    /// <summary>
    /// A null top or page is passed on unchanged with the "lotes" route.
    /// </summary>
    public async Task<IEnumerable<Lote>> GetListFromApi(int? top = null, int? page = null) => await _apiService.GetListFromApi<Lote>("lotes", top, page);
    #endregion API
  }
}
