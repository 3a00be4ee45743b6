using System.Linq;
using FENLEVIA.App.Views;
using ZXing.Net.Mobile.Forms;

namespace FENLEVIA.App.Tests.Apoio
{
    /// <summary>
    /// Plays the camera's part: the visible ScanPage's scanner view reads this text as a QR code.
    /// </summary>
    public static class Scanner
    {
        public static void Ler( string texto )
        {
            var visor = Ui.Elementos( (ScanPage)Ui.Visivel ).OfType<ZXingScannerView>().Single();
            visor.RaiseScanResult( new ZXing.Result( texto, null, null, ZXing.BarcodeFormat.QR_CODE ) );
        }
    }
}
