/*
 * Checks an activity entry that changes a lot's stage against a fixed list of rules before it is
 * accepted. The constructor builds the rules once. It takes the activity flags (location,
 * movement, target, requisition, staff) from the atividade argument and gets lot dates through
 * ILoteLocalizacaoService. Validate then runs the list against whichever model it is given. The
 * rules on lots look only at entries whose IsSelected is true, so unselected lots are skipped by
 * those checks.
 */
using System.Collections.Generic;
using System.Linq;
using FENLEVIA.App.Specifications;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Specifications.Assertions;
using FENLEVIA.App.Validation;
using FENLEVIA.App.Validators;
using FENLEVIA.App.Resources;

namespace FENLEVIA.App.Services.Validators
{
    /// <summary>
    /// Each instance is bound to the atividade it was built with. The flag-dependent rules read
    /// that object, not the model passed to Validate.
    /// </summary>
    public class AlteracaoEstagioValidator : IValidator<AtividadeLancamentoViewModel>
    {
        /// <summary>
        /// Filled in the constructor and only read afterwards by Validate.
        /// </summary>
        private readonly List<IValidationRule<AtividadeLancamentoViewModel>> _rules;
        /// <summary>
        /// The rule lambdas capture atividade and loteLocalizacaoService themselves rather than
        /// copying their values, so both are dereferenced each time a rule is evaluated.
        /// </summary>
        public AlteracaoEstagioValidator(
            AtividadeLancamentoViewModel atividade,
            ILoteLocalizacaoService loteLocalizacaoService)
        {
            // The stage rule passes without IdEstagio only when the selected lots span more than
            // one distinct CicloProdutivo. For example, two lots both in cycle A need IdEstagio,
            // while cycles A and B do not. The planting-date rule uses strict less-than, and a lot
            // with a null PlantioData compares as false, so it fails. The location-date rule joins
            // the selected IdLote values with commas and passes the entry's own Id. It waits on
            // .Result and requires the returned date to fall strictly before DataInicial,
            // comparing dates only.
            _rules = new List<IValidationRule<AtividadeLancamentoViewModel>>
            {
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(l => l.Lote.SituacaoAtividade)),
                    AppResources.ValidationMessageSituacaoLoteNaoPermiteAtividade),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(l => l.Lote.SituacaoProducao)),
                    AppResources.ValidationLoteNaoEmProducao),
                new AssertionRule<AtividadeLancamentoViewModel, int?>(
                    i => i.Empresa,
                    new NotNullAssertion<int?>(),
                    AppResources.ValidationEmpresaObrigatorio),   
                new AssertionRule<AtividadeLancamentoViewModel, int?>(
                    i => i.IdAtividade,
                    new NotNullAssertion<int?>(),
                    AppResources.ValidationAtividadeObrigatorio),
                new AssertionRule<AtividadeLancamentoViewModel, System.DateTime>(
                    i => i.DataInicial,
                    new NotNullAssertion<System.DateTime>(),
                    AppResources.ValidationDataObrigatorio),
                new AssertionRule<AtividadeLancamentoViewModel, System.TimeSpan>(
                    i => i.HoraInicial,
                    new NotNullAssertion<System.TimeSpan>(),
                    "Hora Inicial é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, System.TimeSpan>(
                    i => i.HoraFinal,
                    new NotNullAssertion<System.TimeSpan>(),
                    "Hora Final é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, IEnumerable<AtividadeLancamentoLoteViewModel>>(
                    i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected),
                    new NotNullAssertion<IEnumerable<AtividadeLancamentoLoteViewModel>>(),
                    "Lotes é obrigatório"),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).Any()),
                    "Necessário informar lotes para o lançamento de atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).Select(p => p.Lote.CicloProdutivo).Distinct().Count() > 1 || i.AtividadeLancamentoLocalizacao.IdEstagio.HasValue),
                    "Estágio é obrigatório"),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.InformarLocalizacao ? !string.IsNullOrEmpty(i.AtividadeLancamentoLocalizacao.IdLocalizacao) : true),
                    "Necessário informar localização para a lançamento de atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.PermiteSemFuncionario ? i.AtividadeLancamentoFuncionarios.Count() >= 0 : i.AtividadeLancamentoFuncionarios.Any()),
                    "Necessário informar funcionários para a lançamento de atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i =>
                    {
                        // The movement check applies only when the activity requires movement.
                        // Then every selected lot needs QuantidadeMovimento above zero, and an
                        // empty selection passes here, because All over no items is true.
                        if(!atividade.Atividade.InformarMovimento)
                            return true;
                        else
                            return i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(p => p.QuantidadeMovimento > 0);
                    }),
                    "Necessário informar a quantidade de movimento dos lotes para o lançamento de atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i =>
                    {
                        // This check works in both directions. With InformarAlvo off, a filled
                        // IdAlvo fails; with it on, an empty IdAlvo fails. The requisition rule
                        // below follows the same pattern: requisitions are required when
                        // InformarRequisicao is set and must be absent when it is not. In the
                        // staff rule above, PermiteSemFuncionario makes Count() >= 0 pass for any
                        // list; otherwise at least one employee is needed.
                        if(!atividade.Atividade.InformarAlvo)
                            return !i.IdAlvo.HasValue;
                        else
                            return i.IdAlvo.HasValue;
                    }),
                    "Necessário informar alvo para o lançamento de atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.HoraFinal >= i.HoraInicial),
                    "O horário final do lançamento da atividade deve ser maior que o horário inicial"),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => !i.AtividadeLancamentoFuncionarios.Any() ? true : i.AtividadeLancamentoFuncionarios.All(p => p.HoraFinal >= p.HoraInicial)),
                    "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => !i.AtividadeLancamentoMefs.Any() ? true : i.AtividadeLancamentoMefs.All(p => p.HoraFinal >= p.HoraInicial)),
                    "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(p => p.Lote.PlantioData < i.DataInicial)),
                    "A data do lançamento da atividade deve ser maior que a data de plantio dos lotes"),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i =>
                        loteLocalizacaoService.ObterMaiorDataAtividadeLotes(string.Join(",", i.AtividadeLancamentoLotes.Where(j => j.IsSelected).Select(p => p.IdLote).ToList()), i.Id).Result.Date < i.DataInicial.Date),
                    "A data do lançamento da atividade deve ser maior que a ultima data da localização"),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(p => p.Lote.PlantioData.HasValue)),
                    "Os lotes devem estar plantados para alterar o estágio"),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.InformarRequisicao ? i.Requisicoes.Any() : !i.Requisicoes.Any()),
                    "Necessário informar requisições para o lançamento de atividade"),
            };
        }
        /// <summary>
        /// Returns the outcome of running _rules against entity through the ValidateAll extension;
        /// this class does no checking of its own.
        /// </summary>
        public ValidationResult Validate(AtividadeLancamentoViewModel entity)
        {
            return _rules.ValidateAll(entity);
        }
    }
}
