using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;

namespace FENLEVIA.App.Utilities.Helpers
{
	public static class LoteHelper
	{
		public static void CalculateMovimento(this LoteDTO lote, decimal movimento)
		{
			//Validar regra Produto Programavel
			if (lote.IdRecipiente != null && lote.IdRecipiente != 0 && lote.ProdutoProgramavel)
			{
				// When a container applies and the product is programmable, units per container
				// are Quantidade / QuantidadeRecipiente rounded to an int, and the container count
				// is rounded up. Example: 100 / 10 = 10 per container, so 25 units need 3. A ratio
				// that rounds to 0 shows "0".
				var unidadesPorRecipiente = lote.QuantidadeRecipiente > 0 ? Convert.ToInt32(lote.Quantidade / lote.QuantidadeRecipiente) : 0;
				lote.QuantidadeMovimentoRecipienteView = unidadesPorRecipiente > 0 ? String.FormatNumber(Math.Ceiling(movimento / unidadesPorRecipiente)) : "0";
			}
			else
			{
				// Without a container, the movement is shown as entered whenever the lot has a
				// positive container quantity.
				lote.QuantidadeMovimentoRecipienteView = lote?.QuantidadeRecipiente > 0 ? String.FormatNumber(movimento) : "0";
			}
		}

		public static void CalculateMovimentoRecipiente(this LoteDTO lote, decimal movimentoRecipiente)
		{
			// The inverse of CalculateMovimento: containers times units per container, with the
			// same integer rounding. A lot without a positive QuantidadeRecipiente shows "0".
			lote.QuantidadeMovimentoView = lote.QuantidadeRecipiente > 0 ? String.FormatNumber(movimentoRecipiente * Convert.ToInt32(lote.Quantidade / lote.QuantidadeRecipiente)) : "0";
		}
	}
}
