/*
 * Product categories numbered 1 through 18 with no gaps, so no named member has the value 0. A
 * default TipoProduto value therefore matches no category.
 */
namespace FENLEVIA.App.Enums
{
    public enum TipoProduto
    {
        ProducaoPropria = 1,
        Substrato = 2,
        Agrotoxico = 3,
        Fertilizante = 4,
        SementeMudaEstaca = 5,
        SubstratoComposto = 6,
        CaldaAgrotoxico = 7,
        FormulacaoFertilizante = 8,
        RecipienteProducao = 9,
        Embalagem = 10,
        PaperPot = 11,
        RecursoEnergetico = 12,
        RecipientePreenchido = 13,
        Outros = 14,
        Servicos = 15,
        AtivosImobilizados = 16,
        MateriaisDeUsoEConsumo = 17,
        ProdutoRevenda = 18
    }
}
