/*
 * Numbers the table sections 0 through 20 with no gaps. Origin and destination locations each take
 * three consecutive values, in the order Localizacao, Sub, Especifica.
 */
namespace FENLEVIA.App.Enums
{
    public enum ETableSection
    {
        Data = 0,
        Atividade = 1,
        Funcionario = 2,
        Mef = 3,
        LocalizacaoOrigem = 4,
        LocalizacaoSubOrigem = 5,
        LocalizacaoEspecificaOrigem = 6,
        LocalizacaoDestino = 7,
        LocalizacaoSubDestino = 8,
        LocalizacaoEspecificaDestino = 9,
        CicloProdutivo = 10,
        Estagio = 11,
        Produto = 12,
        Lote = 13,
        DescarteMotivo = 14,
        Alvo = 15,
        Avaliacao = 16,
        Requisicoes = 17,
        Observacao = 18,
        ColunaPersonalizada = 19,
        NovaEmpresa = 20
    }
}
