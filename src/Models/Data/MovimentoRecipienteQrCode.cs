/*
 * Carries a lot id, the lot number, two code strings and an optional employee id for a QR-coded
 * container move.
 */
namespace FENLEVIA.App.Models.Data
{
    public class MovimentoRecipienteQrCode
    {
        public int IdLote { get; set; }
        public string NumeroLote { get; set; }
		public string Code { get; set; }
        public int? IdFuncionario { get; set; }
        public string QRCode { get; set; }
    }
}
