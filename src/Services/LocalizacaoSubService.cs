/*
 * Passes LocalizacaoSub reads and writes to a local repository and fetches lists from the remote
 * API route "localizacoes/sub". Populate replaces the whole local table with a given list,
 * deleting first and inserting after. GetFullByLocalizacaoAsync filters by a parent location given
 * as a string. The two dependencies come in through the constructor and are never reassigned.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
  public class LocalizacaoSubService : ILocalizacaoSubService
  {
    #region Propriedades
    private readonly ILocalizacaoSubRepository _localizacaoSubRepository;
    /// <summary>
    /// Only GetListFromApi uses this; all other members work on the repository.
    /// </summary>
    private readonly IApiService _apiService;
    #endregion Propriedades

    public LocalizacaoSubService(ILocalizacaoSubRepository localizacaoSubRepository, IApiService apiService)
    {
      _localizacaoSubRepository = localizacaoSubRepository;
      _apiService = apiService;
    }

    #region Insert, Update e Delete
    public Task InsertAsync(LocalizacaoSub model) => _localizacaoSubRepository.InsertAsync(model);

    public Task UpdateAsync(LocalizacaoSub model) => _localizacaoSubRepository.UpdateAsync(model);

    public Task UpsertAsync(LocalizacaoSub model) => _localizacaoSubRepository.UpsertAsync(model);

    public Task<LocalizacaoSub> GetByIdAsync(int id) => _localizacaoSubRepository.GetByIdAsync(id);

    public Task DeleteAsync(LocalizacaoSub model) => throw new NotImplementedException();

    public Task DeleteOldAsync(IEnumerable<LocalizacaoSub> localList, IEnumerable<LocalizacaoSub> list) => throw new NotImplementedException();
    #endregion Insert, Update e Delete

    #region Api
    /// <summary>
    /// The delete-all completes before the insert starts.
    /// </summary>
    public async Task Populate(System.Collections.Generic.IEnumerable<LocalizacaoSub> list)
    {
      await _localizacaoSubRepository.DeleteAllAsync();
      await _localizacaoSubRepository.InsertAllAsync(list);
    }

    public Task<IEnumerable<LocalizacaoSub>> GetAllAsync() => _localizacaoSubRepository.GetAllAsync();

    /// <summary>
    /// The parent location key goes to the repository unchanged, and the repository does the
    /// filtering.
    /// </summary>
    public Task<IEnumerable<LocalizacaoSub>> GetFullByLocalizacaoAsync(string localizacao) => _localizacaoSubRepository.GetFullByLocalizacaoAsync(localizacao);
    /// <summary>
    /// A null top or page is forwarded as-is, so the API service decides what an unpaged request
    /// means.
    /// </summary>
    public Task<IEnumerable<LocalizacaoSub>> GetListFromApi(int? top = null, int? page = null) => _apiService.GetListFromApi<LocalizacaoSub>("localizacoes/sub", top, page);
    #endregion Api

  }
}
