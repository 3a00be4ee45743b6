// Stand-in for the package ZXing.Net.Mobile.Forms (namespace ZXing.Net.Mobile.Forms). It is not the
// real package. There is no camera on this machine: the scanner view never decodes anything by
// itself; a result is delivered through RaiseScanResult (by whatever plays the camera's part), and
// reaches OnScanResult only while the view is scanning and analysing. ZXing.Result comes from the
// ZXing.Net package.

using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// The camera preview that reports the codes it reads.
    /// </summary>
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate( global::ZXing.Result result );

        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(
            nameof( IsScanning ),
            typeof( bool ),
            typeof( ZXingScannerView ),
            false,
            BindingMode.TwoWay );

        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(
            nameof( IsAnalyzing ),
            typeof( bool ),
            typeof( ZXingScannerView ),
            true,
            BindingMode.TwoWay );

        /// <summary>
        /// Raised for each code read while <see cref="IsScanning"/> and <see cref="IsAnalyzing"/>
        /// are both true.
        /// </summary>
        public event ScanResultDelegate OnScanResult;

        /// <summary>
        /// True while the camera runs (false at first).
        /// </summary>
        public bool IsScanning
        {
            get => (bool)GetValue( IsScanningProperty );
            set => SetValue( IsScanningProperty, value );
        }

        /// <summary>
        /// True while frames are decoded (true at first); false pauses the reading without stopping
        /// the camera.
        /// </summary>
        public bool IsAnalyzing
        {
            get => (bool)GetValue( IsAnalyzingProperty );
            set => SetValue( IsAnalyzingProperty, value );
        }

        /// <summary>
        /// Delivers a decoded code, as the camera would: OnScanResult is raised only while the view
        /// is scanning and analysing; otherwise the result is dropped.
        /// </summary>
        public void RaiseScanResult( global::ZXing.Result result )
        {
            if ( !IsScanning || !IsAnalyzing )
                return;

            OnScanResult?.Invoke( result );
        }
    }

    /// <summary>
    /// The overlay drawn over the scanner: a text above and a text below the viewfinder area.
    /// </summary>
    public class ZXingDefaultOverlay : Grid
    {
        public static readonly BindableProperty TopTextProperty = BindableProperty.Create(
            nameof( TopText ),
            typeof( string ),
            typeof( ZXingDefaultOverlay ),
            string.Empty,
            propertyChanged: ( bindable, oldValue, newValue ) => ( (ZXingDefaultOverlay)bindable )._topLabel.Text = (string)newValue );

        public static readonly BindableProperty BottomTextProperty = BindableProperty.Create(
            nameof( BottomText ),
            typeof( string ),
            typeof( ZXingDefaultOverlay ),
            string.Empty,
            propertyChanged: ( bindable, oldValue, newValue ) => ( (ZXingDefaultOverlay)bindable )._bottomLabel.Text = (string)newValue );

        private readonly Label _topLabel;

        private readonly Label _bottomLabel;

        public ZXingDefaultOverlay()
        {
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            RowDefinitions.Add( new RowDefinition { Height = new GridLength( 1, GridUnitType.Star ) } );
            RowDefinitions.Add( new RowDefinition { Height = new GridLength( 2, GridUnitType.Star ) } );
            RowDefinitions.Add( new RowDefinition { Height = new GridLength( 1, GridUnitType.Star ) } );

            _topLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            _bottomLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };

            Children.Add( _topLabel, 0, 0 );
            Children.Add( _bottomLabel, 0, 2 );
        }

        public string TopText
        {
            get => (string)GetValue( TopTextProperty );
            set => SetValue( TopTextProperty, value );
        }

        public string BottomText
        {
            get => (string)GetValue( BottomTextProperty );
            set => SetValue( BottomTextProperty, value );
        }
    }
}
