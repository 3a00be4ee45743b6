using System;
using FENLEVIA.App.Resources;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace FENLEVIA.App.Views
{
    /// <summary>
    /// The app's QR code scanner. Each code read is handed to onScanned as text; the caller closes
    /// the page. A single read stops the reading after the first code; continuous keeps reading,
    /// so every code read reaches onScanned.
    /// </summary>
    public class ScanPage : ContentPage
    {
        private readonly Action<string> _onScanned;
        private readonly bool _continuous;
        private readonly ZXingScannerView _scannerView;

        public ScanPage(Action<string> onScanned, bool continuous = false, string topText = null, string bottomText = null)
        {
            _onScanned = onScanned;
            _continuous = continuous;

            Title = AppResources.TitleQRCode;

            _scannerView = new ZXingScannerView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            _scannerView.OnScanResult += ScannerView_OnScanResult;

            // Without a bottom text the overlay shows the default reading instruction.
            var overlay = new ZXingDefaultOverlay
            {
                TopText = topText,
                BottomText = bottomText ?? AppResources.CameraInstructionBottom
            };

            Content = new Grid
            {
                Children = { _scannerView, overlay }
            };
        }

        private void ScannerView_OnScanResult(ZXing.Result result)
        {
            if (!_continuous)
            {
                _scannerView.IsAnalyzing = false;
            }

            _onScanned?.Invoke(result.Text);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _scannerView.IsAnalyzing = true;
            _scannerView.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            _scannerView.IsScanning = false;

            base.OnDisappearing();
        }
    }
}
