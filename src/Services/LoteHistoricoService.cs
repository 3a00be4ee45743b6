/*
 * Stores lot history entries together with their images and keeps the two in step. Each insert,
 * update or upsert of an entry is followed by an upsert of every attached image, tagged with the
 * entry's Id. GetFullAllAsync joins images back by loading, for each entry, the images whose link
 * id equals that entry's Id. DeleteOldAsync removes each entry's images before the entry itself,
 * and SendApi posts a list of entries to the "historicos/post" route.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
  public class LoteHistoricoService : ILoteHistoricoService
  {
    #region Propriedades
    private readonly ILoteHistoricoRepository _loteHistoricoRepository;
    private readonly IImageService _imageService;
    /// <summary>
    /// Used only by SendApi.
    /// </summary>
    private IApiService _apiService;
    #endregion Propriedades

    public LoteHistoricoService(ILoteHistoricoRepository loteHistoricoRepository,
                                IImageService imageService, IApiService apiService)
    {
      _loteHistoricoRepository = loteHistoricoRepository;
      _imageService = imageService;
      _apiService = apiService;
    }

    #region Insert, Update e Delete
    /// <summary>
    /// The repository write is awaited before the images are saved.
    /// </summary>
    public async Task InsertAsync(LoteHistorico model)
    {
      await _loteHistoricoRepository.InsertAsync(model);
      await SaveImages(model);
    }

    /// <summary>
    /// As in InsertAsync, the entry write is awaited first so that the image upserts follow it.
    /// </summary>
    public async Task UpdateAsync(LoteHistorico model)
    {
      await _loteHistoricoRepository.UpdateAsync(model);

      await SaveImages(model);
    }

    public async Task UpsertAsync(LoteHistorico model)
    {
      await _loteHistoricoRepository.UpsertAsync(model);
      await SaveImages(model);
    }

    public Task<LoteHistorico> GetByIdAsync(string id) => _loteHistoricoRepository.GetByIdAsync(id);

    public Task DeleteAsync(LoteHistorico model) => _loteHistoricoRepository.DeleteAsync(model);

    public Task DeleteOldAsync(IEnumerable<LoteHistorico> localList, IEnumerable<LoteHistorico> list) => throw new NotImplementedException();
    #endregion Insert, Update e Delete

    #region Api
    /// <summary>
    /// Clears and refills the entries only and does not touch images, unlike the single-entry
    /// writes above.
    /// </summary>
    public async Task Populate(IEnumerable<LoteHistorico> list)
    {
      await _loteHistoricoRepository.DeleteAllAsync();
      await _loteHistoricoRepository.InsertAllAsync(list);
    }

    public async Task<IEnumerable<LoteHistorico>> GetByIdLoteAsync(int idLote) => await _loteHistoricoRepository.GetByIdLoteAsync(idLote);

    /// <summary>
    /// Makes one image query per entry, each awaited in turn, so 3 entries cost 1 entry query plus
    /// 3 image queries. Found images are appended to whatever each entry's Images list already
    /// held.
    /// </summary>
    public async Task<IEnumerable<LoteHistorico>> GetFullAllAsync()
    {
      var historicos = await _loteHistoricoRepository.GetFullAllAsync();
      foreach (var item in historicos)
      {
        item.Images.AddRange(await _imageService.GetByIdVinculoAsync(item.Id));
      }
      return historicos;
    }

    /// <summary>
    /// Every image gets the entry's Id as its IdVinculo before it is stored. Each upsert is awaited
    /// in turn, and the returned task completes when all images are stored.
    /// </summary>
    private async Task SaveImages(LoteHistorico model)
    {
      foreach (var item in model.Images)
      {
        item.IdVinculo = model.Id;
        await _imageService.UpsertAsync(item);
      }
    }

    public async Task<CommandResult<IEnumerable<LoteHistorico>>> SendApi(IEnumerable<LoteHistorico> list) => await _apiService.SendHistoricoLote(list, "historicos/post");
    #endregion Api

    /// <summary>
    /// For each entry, the images are deleted one at a time through the image service and then the
    /// entry by its Id. An exception from any delete ends the loop, so later entries stay in place.
    /// </summary>
    public async Task DeleteOldAsync(IEnumerable<LoteHistorico> list)
    {
      foreach (var item in list)
      {
        foreach (var image in item.Images)
        {
          await _imageService.DeleteAsync(image);
        }

        await _loteHistoricoRepository.DeleteAsync(item.Id);
      }
    }
  }
}
