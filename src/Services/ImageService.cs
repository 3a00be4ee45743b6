/*
 * Passes image reads and writes straight to the image repository and adds two composite
 * operations. Populate replaces the stored set by clearing it and then inserting the given list.
 * DeleteByIdVinculoAsync removes every image linked to one IdVinculo. The service keeps only the
 * repository reference it receives at construction, so all stored state lives behind that
 * repository.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
  public class ImageService : IImageService
  {
    #region Propriedades
    /// <summary>
    /// Set once in the constructor and used by every member; the service holds no other state.
    /// </summary>
    private readonly IImageRepository _imageRepository;
    #endregion Propriedades

    public ImageService(IImageRepository imageRepository) => _imageRepository = imageRepository;

    #region Insert, Update e Delete
    public Task InsertAsync(MPImage model) => _imageRepository.InsertAsync(model);

    public Task UpdateAsync(MPImage model) => _imageRepository.UpdateAsync(model);

    public Task UpsertAsync(MPImage model) => _imageRepository.UpsertAsync(model);

    public Task<MPImage> GetByIdAsync(string id) => _imageRepository.GetByIdAsync(id);

    public Task DeleteAsync(MPImage model) => _imageRepository.DeleteAsync(model);

    public Task DeleteOldAsync(System.Collections.Generic.IEnumerable<MPImage> localList, System.Collections.Generic.IEnumerable<MPImage> list) => throw new System.NotImplementedException();

    /// <summary>
    /// Awaits the clear before the insert, so the new list never mixes with old rows; an empty list
    /// leaves the store empty.
    /// </summary>
    public async Task Populate(System.Collections.Generic.IEnumerable<MPImage> list)
    {
      await _imageRepository.DeleteAllAsync();
      await _imageRepository.InsertAllAsync(list);
    }
    #endregion Insert, Update e Delete

    #region GetFull

    public Task<System.Collections.Generic.IEnumerable<MPImage>> GetByIdVinculoAsync(string idVinculo) => _imageRepository.GetByIdVinculoAsync(idVinculo);

    /// <summary>
    /// Reads the linked images, then deletes each image in turn; the returned task completes
    /// once every delete has finished.
    /// </summary>
    public async Task DeleteByIdVinculoAsync(string idVinculo)
    {
      var images = await _imageRepository.GetByIdVinculoAsync(idVinculo);

      // Any() and the loop each enumerate the result; an empty result ends the method with no
      // delete calls.
      if (!images.Any())
        return;
      foreach (var image in images)
        await _imageRepository.DeleteAsync(image.Id);
    }

    #endregion GetFull
  }
}
