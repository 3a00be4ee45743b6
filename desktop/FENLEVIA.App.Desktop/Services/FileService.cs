/*
 * Deletes a file when it exists; a missing path is skipped without error.
 */
using System.IO;
using FENLEVIA.App.Abstractions.Services;

namespace FENLEVIA.App.Desktop.Services
{
    public class FileService : IFileService
    {
        public void Delete( string path )
        {
            if( File.Exists( path ) )
                File.Delete( path );
        }
    }
}
