/*
 * Deletes whatever is identified by the given path string.
 */
namespace FENLEVIA.App.Abstractions.Services
{
    public interface IFileService
    {
        void Delete(string path);
    }
}
