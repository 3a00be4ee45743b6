/*
 * Issues a prediction request for the image at a path.
 */
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IImagePredictionService
    {
        Task MakePredictionRequest(string imagePath);
    }
}
