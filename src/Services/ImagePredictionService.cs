/*
 * Implements IImagePredictionService with a single method that takes an image path and is typed to
 * return a Task.
 */
using FENLEVIA.App.Abstractions.Services;
using System.Threading.Tasks;
using System.Net.Http;

namespace FENLEVIA.App.Services
{
    public class ImagePredictionService : IImagePredictionService
    {
        public Task MakePredictionRequest(string imagePath)
        {
            throw new System.NotImplementedException();
        }
    }
}
