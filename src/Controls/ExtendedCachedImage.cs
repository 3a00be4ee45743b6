/*
 * Wraps an existing CachedImage by copying its sizing, aspect, placement, placeholder,
 * downsampling, margin and loading delay settings, plus its gesture recognizers. It then loads its
 * image from the Path of an MPImage binding context.
 */
using FFImageLoading.Forms;
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Controls
{
    // Solution from: https://forums.xamarin.com/discussion/85803/cachedimage-cant-be-used-as-a-controltemplate
    // More useful solutions: https://github.com/luberda-molinet/FFImageLoading/wiki/Xamarin-Forms-API#canceldelay-a-namecancelingtaskaa
    public class ExtendedCachedImage : CachedImage
    {
        public ExtendedCachedImage(CachedImage cachedImage)
        {
            DownsampleToViewSize = cachedImage.DownsampleToViewSize;
            HeightRequest = cachedImage.HeightRequest;
            Aspect = cachedImage.Aspect;
            HorizontalOptions = cachedImage.HorizontalOptions;
            LoadingPlaceholder = cachedImage.LoadingPlaceholder;
            DownsampleHeight = cachedImage.DownsampleHeight;
            Margin = cachedImage.Margin;
            LoadingDelay = cachedImage.LoadingDelay;

            // The same recognizer instances are added, so taps on this copy run the handlers
            // attached to the source image.
            foreach (var g in cachedImage.GestureRecognizers)
            {
                GestureRecognizers.Add(g);
            }
        }

        protected override void OnBindingContextChanged()
        {
            // Clearing first means a reused view never keeps the previous item's image when the
            // new context is not an MPImage.
            Source = null;

            var mpImage = this.BindingContext as MPImage;
            if (mpImage == null)
                return;

            this.Source = mpImage.Path;
            base.OnBindingContextChanged();
        }

    }
}
