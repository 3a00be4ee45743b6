/*
 * Passes Mef reads and writes to a local repository and downloads lists from the "mefs" API route
 * through the API service. Populate swaps the local table for a given list, clearing it first.
 * Both dependencies are set in the constructor and kept read-only.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
  public class MefService : IMefService
  {
    #region Propriedades
    private readonly IMefRepository _mefRepository;
    /// <summary>
    /// Used only by GetListFromApi.
    /// </summary>
    private readonly IApiService _apiService;
    #endregion Propriedades

    public MefService(IMefRepository mefRepository, IApiService apiService)
    {
      _mefRepository = mefRepository;
      _apiService = apiService;
    }

    #region Insert, Update e Delete
    public Task InsertAsync(Mef model) => _mefRepository.InsertAsync(model);

    public Task UpdateAsync(Mef model) => _mefRepository.UpdateAsync(model);

    public Task UpsertAsync(Mef model) => _mefRepository.UpsertAsync(model);

    public Task<Mef> GetByIdAsync(int id) => _mefRepository.GetByIdAsync(id);

    public Task DeleteAsync(Mef model) => throw new NotImplementedException();

    public Task DeleteOldAsync(IEnumerable<Mef> localList, IEnumerable<Mef> list) => throw new NotImplementedException();
    #endregion Insert, Update e Delete

    #region Api
    /// <summary>
    /// The delete is awaited before the insert runs.
    /// </summary>
    public async Task Populate(System.Collections.Generic.IEnumerable<Mef> list)
    {
      await _mefRepository.DeleteAllAsync();
      await _mefRepository.InsertAllAsync(list);
    }

    /// <summary>
    /// Reads the whole local table, for example after Populate has refilled it.
    /// </summary>
    public Task<IEnumerable<Mef>> GetAllAsync() => _mefRepository.GetAllAsync();

    /// <summary>
    /// The optional top and page go to the API service unchanged with the route.
    /// </summary>
    public Task<IEnumerable<Mef>> GetListFromApi(int? top = null, int? page = null) => _apiService.GetListFromApi<Mef>("mefs", top, page);
    #endregion Api
  }
}
