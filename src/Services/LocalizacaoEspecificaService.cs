/*
 * Serves LocalizacaoEspecifica records from two sources: a local repository for reads and writes,
 * and the remote API route "localizacoes/especifica" for downloading lists page by page. A list
 * returned by GetListFromApi has the same type Populate accepts, and Populate clears the local
 * table before refilling it. Both collaborators are injected once and kept in read-only fields.
 * Apart from that clear-then-insert order, the service adds no logic of its own to the repository
 * and API calls.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
  public class LocalizacaoEspecificaService : ILocalizacaoEspecificaService
  {
    #region Propriedades
    private readonly ILocalizacaoEspecificaRepository _localizacaoEspecificaRepository;
    /// <summary>
    /// Used only by GetListFromApi; every other member goes to the repository.
    /// </summary>
    private readonly IApiService _apiService;
    #endregion Propriedades

    public LocalizacaoEspecificaService(ILocalizacaoEspecificaRepository localizacaoEspecificaRepository, IApiService apiService)
    {
      _localizacaoEspecificaRepository = localizacaoEspecificaRepository;
      _apiService = apiService;
    }

    #region Insert, Update e Delete
    public Task InsertAsync(LocalizacaoEspecifica model) => _localizacaoEspecificaRepository.InsertAsync(model);

    public Task UpdateAsync(LocalizacaoEspecifica model) => _localizacaoEspecificaRepository.UpdateAsync(model);

    public Task UpsertAsync(LocalizacaoEspecifica model) => _localizacaoEspecificaRepository.UpsertAsync(model);

    public Task<LocalizacaoEspecifica> GetByIdAsync(int id) => _localizacaoEspecificaRepository.GetByIdAsync(id);

    public Task DeleteAsync(LocalizacaoEspecifica model) => throw new NotImplementedException();

    public Task DeleteOldAsync(IEnumerable<LocalizacaoEspecifica> localList, IEnumerable<LocalizacaoEspecifica> list) => throw new NotImplementedException();
    #endregion Insert, Update e Delete

    #region Api
    /// <summary>
    /// Replaces the local table with the given list. The delete completes before the
    /// insert starts.
    /// </summary>
    public async Task Populate(System.Collections.Generic.IEnumerable<LocalizacaoEspecifica> list)
    {
      await _localizacaoEspecificaRepository.DeleteAllAsync();
      await _localizacaoEspecificaRepository.InsertAllAsync(list);
    }
    public Task<IEnumerable<LocalizacaoEspecifica>> GetAllAsync() => _localizacaoEspecificaRepository.GetAllAsync();

    /// <summary>
    /// The parent location id can be given as an int here or as a string in the next overload; each
    /// goes unchanged to the repository overload with the same parameter type.
    /// </summary>
    public Task<IEnumerable<LocalizacaoEspecifica>> GetFullByLocalizacaoSubAsync(int idLocalizacaoSub) => _localizacaoEspecificaRepository.GetFullByLocalizacaoSubAsync(idLocalizacaoSub);

    public Task<IEnumerable<LocalizacaoEspecifica>> GetFullByLocalizacaoSubAsync(string idLocalizacaoSub) => _localizacaoEspecificaRepository.GetFullByLocalizacaoSubAsync(idLocalizacaoSub);

    /// <summary>
    /// top and page default to null and are passed on unchanged with the relative route, so the API
    /// service decides how an unpaged request is made.
    /// </summary>
    public Task<IEnumerable<LocalizacaoEspecifica>> GetListFromApi(int? top = null, int? page = null) => _apiService.GetListFromApi<LocalizacaoEspecifica>("localizacoes/especifica", top, page);
    #endregion Api
  }
}
