/*
 * Shows a given image in a popup that scales in and out from the center. The image fills the
 * padded area and keeps its aspect ratio. The popup closes on a background tap or the back button.
 */
using FFImageLoading.Forms;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEVIA.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpImagePage : PopupPage, ICrash
    {
        public PopUpImagePage(ImageSource sourceImage)
        {
            InitializeComponent();

            // A tap outside the content closes the popup.
            CloseWhenBackgroundIsClicked = true;

            // Opens by scaling from 1.2 down to normal size over 400 ms, and closes by scaling
            // toward 0.8 over 300 ms. Both start from the center, and the background is animated
            // too.
            Animation = new ScaleAnimation
            {
                PositionIn = MoveAnimationOptions.Center,
                PositionOut = MoveAnimationOptions.Center,
                ScaleIn = 1.2,
                ScaleOut = 0.8,
                DurationIn = 400,
                DurationOut = 300,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = true
            };

            // AspectFit keeps the whole image visible inside the 40-unit padding. A failed load is
            // retried up to 10 times.
            var imageView = new CachedImage
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                RetryCount = 10,
                Source = sourceImage,
            };

            var stack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(40)
            };
            stack.Children.Add(imageView);

            Content = stack;
        }

        protected override bool OnBackButtonPressed()
        {
            // Removal is started without waiting for it. The back press is reported as handled.
            Navigation.RemovePopupPageAsync(this);

            return true;
        }

        /// <summary>
        /// Logs the exception to Crash under this class's name, with the subCategory the caller
        /// passes.
        /// </summary>
        public void LogCrash(Exception e, string subCategory)
        {
            Crash.Log(e, GetType().Name, subCategory);
        }
    }
}
