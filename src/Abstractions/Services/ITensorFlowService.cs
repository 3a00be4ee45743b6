/*
 * Image recognition contract: load models and labels, score a bitmap passed as object into ordered
 * float-string tuples, read its pixels, and analyze a MediaFile.
 */
using Plugin.Media.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface ITensorFlowService
    {
        Task InitModelsAlabels();
        Task<System.Linq.IOrderedEnumerable<Tuple<float, string>>> RecognizeImage(object bitmap);
        Task<float[]> GetBitmapPixels(object bitmap);
        Task Analyze(MediaFile filePath);
    }
}
