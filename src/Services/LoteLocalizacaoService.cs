/*
 * Gives access to lot-location links in local storage and on the remote API route
 * "lotes/localizacoes". Single-item writes, full-table reads, the DTO view per lot and the latest
 * activity date across lots all go to the repository. Populate replaces the local table with a
 * list, deleting before inserting. The forwarding methods await their one downstream call, so an
 * exception from the repository or the API service surfaces from the returned task.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
  public class LoteLocalizacaoService : ILoteLocalizacaoService
  {
    #region Propriedades
    private readonly ILoteLocalizacaoRepository _loteLocalizacaoRepository;
    private readonly IAtividadeLancamentoService _atividadeLancamentoService;
    private readonly IApiService _apiService;
    #endregion Propriedades

    public LoteLocalizacaoService(ILoteLocalizacaoRepository loteLocalizacaoRepository, IAtividadeLancamentoService atividadeLancamentoService, IApiService apiService)
    {
      _loteLocalizacaoRepository = loteLocalizacaoRepository;
      _atividadeLancamentoService = atividadeLancamentoService;
      _apiService = apiService;
    }

    #region Insert, Update e Delete
    public async Task InsertAsync(LoteLocalizacao model)
    {
      await _loteLocalizacaoRepository.InsertAsync(model);
    }

    public async Task UpdateAsync(LoteLocalizacao model) => await _loteLocalizacaoRepository.UpdateAsync(model);

    public async Task UpsertAsync(LoteLocalizacao model) => await _loteLocalizacaoRepository.UpsertAsync(model);

    public async Task<LoteLocalizacao> GetByIdAsync(int id) => await _loteLocalizacaoRepository.GetByIdAsync(id);

    public Task DeleteAsync(LoteLocalizacao model) => throw new NotImplementedException();

    public Task DeleteOldAsync(IEnumerable<LoteLocalizacao> localList, IEnumerable<LoteLocalizacao> list) => throw new NotImplementedException();
    #endregion Insert, Update e Delete

    #region Api
    /// <summary>
    /// The delete-all completes before the insert of the new list.
    /// </summary>
    public async Task Populate(System.Collections.Generic.IEnumerable<LoteLocalizacao> list)
    {
      await _loteLocalizacaoRepository.DeleteAllAsync();
      await _loteLocalizacaoRepository.InsertAllAsync(list);
    }

    #endregion Api

    #region GetFull
    /// <summary>
    /// Returns LoteLocalizacaoDTO projections rather than stored entities; the repository decides
    /// the shape of each DTO.
    /// </summary>
    public async Task<IEnumerable<LoteLocalizacaoDTO>> GetFullByLoteAsync(int idLote) => await _loteLocalizacaoRepository.GetFullByLoteAsync(idLote);
    #endregion GetFull

    /// <summary>
    /// The optional top and page are passed through unchanged along with the relative route.
    /// </summary>
    public async Task<IEnumerable<LoteLocalizacao>> GetListFromApi(int? top = null, int? page = null) => await _apiService.GetListFromApi<LoteLocalizacao>("lotes/localizacoes", top, page);

    public async Task<IEnumerable<LoteLocalizacao>> GetAllAsync() => await _loteLocalizacaoRepository.GetAllAsync();

    /// <summary>
    /// The lotes string reaches the repository unchanged, and the repository computes the returned
    /// date.
    /// </summary>
    public async Task<DateTime> ObterMaiorDataAtividadeLotes(string lotes, string idLancamento) => await _loteLocalizacaoRepository.ObterMaiorDataAtividadeLotes(lotes);
  }
}
