// Stand-in for the package Xam.Plugin.Media (namespaces Plugin.Media and
// Plugin.Media.Abstractions). It is not the real package: it holds only what the app calls. There
// is no camera on this machine, so taking a photo writes a blank 1x1 white PNG where the photo would
// have been stored.

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FENLEVIA.App.Plugins;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear,
        Front
    }

    /// <summary>
    /// Where and how a photo is stored. Directory is relative to the app's data folder.
    /// </summary>
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }

        public string Name { get; set; }

        public int CompressionQuality { get; set; } = 100;

        public CameraDevice DefaultCamera { get; set; } = CameraDevice.Rear;
    }

    /// <summary>
    /// A photo that was taken. Path is the full path of the stored file; the file stays on disk
    /// after Dispose.
    /// </summary>
    public class MediaFile : IDisposable
    {
        public MediaFile( string path )
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// Nothing is held open; the stored file is kept.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The camera.
    /// </summary>
    public interface IMedia
    {
        Task<bool> Initialize();

        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        Task<MediaFile> TakePhotoAsync( StoreCameraMediaOptions options, CancellationToken token = default( CancellationToken ) );
    }
}

namespace Plugin.Media
{
    /// <summary>
    /// Entry point of the media plugin.
    /// </summary>
    public static class CrossMedia
    {
        private static readonly IMedia _current = new PlaceholderMedia();

        public static IMedia Current => _current;
    }

    /// <summary>
    /// A camera that always "takes" a blank white 1x1 PNG and stores it at
    /// &lt;data folder&gt;/&lt;Directory&gt;/&lt;Name&gt;.
    /// </summary>
    internal sealed class PlaceholderMedia : IMedia
    {
        // A 1x1 white PNG.
        private const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC";

        public Task<bool> Initialize()
        {
            return Task.FromResult( true );
        }

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync( StoreCameraMediaOptions options, CancellationToken token = default( CancellationToken ) )
        {
            var folder = Path.Combine( PluginDataFolder.GetPath(), options.Directory ?? "" );
            Directory.CreateDirectory( folder );
            var path = Path.Combine( folder, options.Name );
            File.WriteAllBytes( path, Convert.FromBase64String( BlankPng ) );

            return Task.FromResult( new MediaFile( path ) );
        }
    }
}
