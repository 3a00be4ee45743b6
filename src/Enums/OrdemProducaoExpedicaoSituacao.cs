/*
 * Expedition states with Display names; Encerrado is 9 rather than 2, so the values skip.
 */
using System.ComponentModel.DataAnnotations;

namespace FENLEVIA.App.Enums
{
	public enum OrdemProducaoExpedicaoSituacao
	{
		[Display(Name = "Aberto")]
		Aberto = 0,
		[Display(Name = "Em andamento")]
		EmAndamento = 1,
		[Display(Name = "Encerrado")]
		Encerrado = 9,
	}
}
