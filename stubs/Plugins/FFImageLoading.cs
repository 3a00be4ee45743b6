// Stand-in for the package Xamarin.FFImageLoading with .Forms and .Transformations (namespaces
// FFImageLoading, FFImageLoading.Forms, FFImageLoading.Transformations, FFImageLoading.Work,
// FFImageLoading.Cache and FFImageLoading.Config). It is not the real package: it holds only what
// the app calls. CachedImage keeps its settings as bindable properties; nothing is decoded or cached.
//
// ImageService.Instance is typed as the concrete class on purpose: an FFImageLoading.IImageService
// would clash with the app's own IImageService in files that import both namespaces.

using System.Collections.Generic;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading
{
    /// <summary>
    /// The image loading service.
    /// </summary>
    public class ImageService
    {
        private static readonly ImageService _instance = new ImageService();

        private ImageService()
        {
        }

        public static ImageService Instance => _instance;

        /// <summary>
        /// Drops the decoded images kept in memory. This stand-in keeps none, so there is nothing
        /// to drop.
        /// </summary>
        public void InvalidateMemoryCache()
        {
        }
    }
}

namespace FFImageLoading.Cache
{
    /// <summary>
    /// Which caches an image may be stored in.
    /// </summary>
    public enum CacheType
    {
        Memory,
        Disk,
        All,
        None
    }
}

namespace FFImageLoading.Config
{
    // The app imports this namespace but uses nothing from it; a namespace in a referenced assembly
    // exists only through its types.
    internal static class NamespaceMarker
    {
    }
}

namespace FFImageLoading.Work
{
    /// <summary>
    /// A change applied to an image after it is loaded.
    /// </summary>
    public interface ITransformation
    {
    }
}

namespace FFImageLoading.Transformations
{
    /// <summary>
    /// Rounds the image's corners with the given radius.
    /// </summary>
    public class RoundedTransformation : ITransformation
    {
        public RoundedTransformation( double radius )
        {
            Radius = radius;
        }

        public double Radius { get; set; }
    }
}

namespace FFImageLoading.Forms
{
    /// <summary>
    /// An image view with caching settings.
    /// </summary>
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof( Source ),
            typeof( ImageSource ),
            typeof( CachedImage ),
            null );

        public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(
            nameof( LoadingPlaceholder ),
            typeof( ImageSource ),
            typeof( CachedImage ),
            null );

        public static readonly BindableProperty AspectProperty = BindableProperty.Create(
            nameof( Aspect ),
            typeof( Aspect ),
            typeof( CachedImage ),
            Aspect.AspectFit );

        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(
            nameof( DownsampleToViewSize ),
            typeof( bool ),
            typeof( CachedImage ),
            false );

        public static readonly BindableProperty DownsampleHeightProperty = BindableProperty.Create(
            nameof( DownsampleHeight ),
            typeof( double ),
            typeof( CachedImage ),
            0d );

        public static readonly BindableProperty LoadingDelayProperty = BindableProperty.Create(
            nameof( LoadingDelay ),
            typeof( int? ),
            typeof( CachedImage ),
            null );

        public static readonly BindableProperty RetryCountProperty = BindableProperty.Create(
            nameof( RetryCount ),
            typeof( int ),
            typeof( CachedImage ),
            3 );

        public static readonly BindableProperty CacheTypeProperty = BindableProperty.Create(
            nameof( CacheType ),
            typeof( global::FFImageLoading.Cache.CacheType? ),
            typeof( CachedImage ),
            null );

        public static readonly BindableProperty TransformationsProperty = BindableProperty.Create(
            nameof( Transformations ),
            typeof( List<ITransformation> ),
            typeof( CachedImage ),
            null,
            defaultValueCreator: bindable => new List<ITransformation>() );

        [TypeConverter( typeof( ImageSourceConverter ) )]
        public ImageSource Source
        {
            get => (ImageSource)GetValue( SourceProperty );
            set => SetValue( SourceProperty, value );
        }

        [TypeConverter( typeof( ImageSourceConverter ) )]
        public ImageSource LoadingPlaceholder
        {
            get => (ImageSource)GetValue( LoadingPlaceholderProperty );
            set => SetValue( LoadingPlaceholderProperty, value );
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue( AspectProperty );
            set => SetValue( AspectProperty, value );
        }

        public bool DownsampleToViewSize
        {
            get => (bool)GetValue( DownsampleToViewSizeProperty );
            set => SetValue( DownsampleToViewSizeProperty, value );
        }

        public double DownsampleHeight
        {
            get => (double)GetValue( DownsampleHeightProperty );
            set => SetValue( DownsampleHeightProperty, value );
        }

        public int? LoadingDelay
        {
            get => (int?)GetValue( LoadingDelayProperty );
            set => SetValue( LoadingDelayProperty, value );
        }

        public int RetryCount
        {
            get => (int)GetValue( RetryCountProperty );
            set => SetValue( RetryCountProperty, value );
        }

        public global::FFImageLoading.Cache.CacheType? CacheType
        {
            get => (global::FFImageLoading.Cache.CacheType?)GetValue( CacheTypeProperty );
            set => SetValue( CacheTypeProperty, value );
        }

        public List<ITransformation> Transformations
        {
            get => (List<ITransformation>)GetValue( TransformationsProperty );
            set => SetValue( TransformationsProperty, value );
        }
    }
}
