using System.Linq;
using ZXing.Net.Mobile.Forms;

namespace FENLEVIA.App.Tests.Apoio
{
    /// <summary>Plays the camera's part: the scanner view of the visible ScanPage reads this text.</summary>
    public static class Scanner
    {
        public static void Ler( string texto )
        {
            var leitor = Ui.Elementos( Ui.Visivel ).OfType<ZXingScannerView>().First();
            leitor.RaiseScanResult( new ZXing.Result( texto, null, null, ZXing.BarcodeFormat.QR_CODE ) );
        }
    }
}
