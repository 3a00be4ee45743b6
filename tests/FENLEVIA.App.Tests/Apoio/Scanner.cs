using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Views;
using ZXing.Net.Mobile.Forms;

namespace FENLEVIA.App.Tests.Apoio
{
    /// <summary>The camera's part: the visible ScanPage's scanner view reads a QR code.</summary>
    public static class Scanner
    {
        public static async Task Ler( string texto )
        {
            await Ui.Esperar( () => Ui.Visivel is ScanPage );
            var visor = Ui.Elementos( Ui.Visivel ).OfType<ZXingScannerView>().Single();
            visor.RaiseScanResult( new ZXing.Result( texto, null, null, ZXing.BarcodeFormat.QR_CODE ) );
        }
    }
}
