/*
 * Extension methods that compute a production-order product's remaining balance from the lots
 * selected for shipping and add or remove lots in its JSON list of selected lots.
 */
using FENLEVIA.App.Models.Data.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLEVIA.App.Utilities.Helpers
{
	public static class OrdemProducao
	{
        public static decimal QuantidadeSaldoAtual(this OrdemProducaoProdutoDTO opp, LoteDTO lote = null)
		{
			// Example: balance 100 with lots moving 30 and 20, passing the 20 lot, gives 100 - 30
			// = 70.
			return opp.QuantidadeSaldo - opp.QuantidadeAtendidaLotesSelecionados(lote);
		}

		public static decimal QuantidadeAtendidaLotesSelecionados(this OrdemProducaoProdutoDTO opp, LoteDTO lote = null)
		{
			// The passed lot is left out by Id, so its own movement is not counted; with no lot,
			// every selected lot counts.
			return opp.OLotesSelecionadosExpedicao.Where(i => i.Id != lote?.Id ).Sum(i => i.QuantidadeMovimento);
		}

		public static void RemoveLoteSelecionado(this OrdemProducaoProdutoDTO opp, Predicate<LoteDTO> p)
		{
			// An empty string is treated as an empty list, so deserializing always has JSON to
			// read.
			if (string.IsNullOrEmpty(opp.LotesSelecionadosExpedicao))
			{
				opp.LotesSelecionadosExpedicao = JsonConvert.SerializeObject(new List<LoteDTO>());
			}

			var list = JsonConvert.DeserializeObject<List<LoteDTO>>(opp.LotesSelecionadosExpedicao);
			list.RemoveAll(p);
			opp.LotesSelecionadosExpedicao = JsonConvert.SerializeObject(list);
		}

		public static void AddLoteSelecionado(this OrdemProducaoProdutoDTO opp, LoteDTO lote)
		{
			if (string.IsNullOrEmpty(opp.LotesSelecionadosExpedicao))
			{
				opp.LotesSelecionadosExpedicao = JsonConvert.SerializeObject(new List<LoteDTO>());
			}

			// Each change deserializes the whole list, modifies it and serializes it back; nothing
			// checks for duplicates.
			var list = JsonConvert.DeserializeObject<List<LoteDTO>>(opp.LotesSelecionadosExpedicao);
			list.Add(lote);
			opp.LotesSelecionadosExpedicao = JsonConvert.SerializeObject(list);
		}
    }
}
