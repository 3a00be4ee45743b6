/*
 * Checks a discard activity posting view model against a fixed set of rules before it is accepted.
 * The constructor builds every rule once and stores them in a list. Several rules read flags from
 * the `atividade` argument's `Atividade`, not from the model being validated. They decide whether
 * location, employees, movement quantities, target and requisitions are required. One rule asks
 * `ILoteLocalizacaoService` for the latest date on the selected lots and blocks until the answer
 * arrives. `Validate` hands the stored list and the model to `ValidateAll`.
 */
using System.Collections.Generic;
using System.Linq;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Specifications;
using FENLEVIA.App.Specifications.Assertions;
using FENLEVIA.App.Validation;
using FENLEVIA.App.Validators;

namespace FENLEVIA.App.Services.Validators
{
    /// <summary>
    /// Implements the shared `IValidator` contract, so callers can use it wherever a validator for
    /// this view model is expected.
    /// </summary>
    public class DescarteValidator : IValidator<AtividadeLancamentoViewModel>
    {
        /// <summary>
        /// Built once in the constructor and never changed afterwards; each entry pairs a check
        /// with the message reported for it.
        /// </summary>
        private readonly List<IValidationRule<AtividadeLancamentoViewModel>> _rules;

        /// <summary>
        /// The lambdas capture `atividade` and `loteLocalizacaoService`, and `atividade.Atividade`
        /// is read only when a rule runs. A flag change made on that object after construction
        /// therefore affects later `Validate` calls.
        /// </summary>
        public DescarteValidator(AtividadeLancamentoViewModel atividade, ILoteLocalizacaoService loteLocalizacaoService)
        {
            // Rules appear in the order they are listed here. Required-field assertions come
            // first, followed by flag-driven checks, time-range checks and the service lookup.
            _rules = new List<IValidationRule<AtividadeLancamentoViewModel>>
            {
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes
                        .Where(j => j.IsSelected)
                        .All(l => l.Lote.SituacaoAtividade)),
                    "Situação do lote não permite lançamento da atividade"
                ),
                new AssertionRule<AtividadeLancamentoViewModel, int?>(
                    i => i.Empresa,
                    new NotNullAssertion<int?>(),
                    "Empresa é obrigatório"
                ),
                new AssertionRule<AtividadeLancamentoViewModel, int?>(
                    i => i.IdAtividade,
                    new NotNullAssertion<int?>(),
                    "Atividade é obrigatório"
                ),
                new AssertionRule<AtividadeLancamentoViewModel, System.DateTime>(
                    i => i.DataInicial,
                    new NotNullAssertion<System.DateTime>(),
                    "Data é obrigatório"
                ),
                new AssertionRule<AtividadeLancamentoViewModel, System.TimeSpan>(
                    i => i.HoraInicial,
                    new NotNullAssertion<System.TimeSpan>(),
                    "Hora Inicial é obrigatório"
                ),
                new AssertionRule<AtividadeLancamentoViewModel, System.TimeSpan>(
                    i => i.HoraFinal,
                    new NotNullAssertion<System.TimeSpan>(),
                    "Hora Final é obrigatório"
                ),
                new AssertionRule<AtividadeLancamentoViewModel, IEnumerable<AtividadeLancamentoLoteViewModel>>(
                    i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected),
                    new NotNullAssertion<IEnumerable<AtividadeLancamentoLoteViewModel>>(),
                    "Lotes é obrigatório"
                ),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i =>
                        i.AtividadeLancamentoLotes.Where(j => j.IsSelected).Any()),
                    "Necessário informar lotes para o lançamento da atividade"
                ),
                new AssertionRule<AtividadeLancamentoViewModel, int?>(
                    i => i.IdDescarteMotivo,
                    new NotNullAssertion<int?>(),
                    "Motivo do descarte é obrigatório"
                ),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i =>
                        atividade.Atividade.InformarLocalizacao ? !string.IsNullOrEmpty(i.AtividadeLancamentoLocalizacao.IdLocalizacao) : true),
                        "Necessário informar localização para o lançamento da atividade"
                ),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i =>
                    {
                        // When the activity does not allow posting without employees, at least one
                        // employee must be selected.
                        if (!atividade.Atividade.PermiteSemFuncionario)
                        {
                            return i.AtividadeLancamentoFuncionarios.Any(j => j.IsSelected);
                        }
                        // A count is never negative, so when employees are optional this branch
                        // passes whatever is selected.
                        return i.AtividadeLancamentoFuncionarios.Count(j => j.IsSelected) >= 0;
                    })
                    , "Necessário informar funcionários para o lançamento da atividade"
                ),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => 
                        atividade.Atividade.InformarMovimento 
                        ? i.AtividadeLancamentoLotes
                            .Where(j => j.IsSelected)
                            .All(p => p.QuantidadeMovimento > 0)
                        : true
                    )
                    , "Necessário informar a quantidade de movimento dos lotes para o lançamento da atividade"
                ),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i =>
                    {
                        // With `InformarAlvo` off, the rule passes only when no target is set.
                        // With it on, a target must be present, so in both cases the model must
                        // match the flag.
                        if (!atividade.Atividade.InformarAlvo)
                        {
                            return !i.IdAlvo.HasValue;
                        }
                        return i.IdAlvo.HasValue;
                    })
                    , "Necessário informar alvo para o lançamento da atividade"
                ),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.HoraFinal >= i.HoraInicial)
                    , "O horário final do lançamento da atividade deve ser maior que o horário inicial"
                ),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i =>
                    {
                        // Passes when no employee is selected, since there are no employee time
                        // ranges to check.
                        if (!i.AtividadeLancamentoFuncionarios.Any(j => j.IsSelected))
                        {
                            return true;
                        }
                        // Each selected employee may end at the same time it starts, because the
                        // comparison is `>=`. Rows that are not selected are ignored even if their
                        // times are reversed.
                        return i.AtividadeLancamentoFuncionarios
                            .Where(j => j.IsSelected)
                            .All(p => p.HoraFinal >= p.HoraInicial);
                    })
                    , "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"
                ),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i =>
                    {
                        // Same pattern as the employee check, applied to the selected
                        // `AtividadeLancamentoMefs` rows; with none selected the rule passes.
                        if (!i.AtividadeLancamentoMefs.Any(j => j.IsSelected))
                        {
                            return true;
                        }
                        return i.AtividadeLancamentoMefs
                            .Where(j => j.IsSelected)
                            .All(p => p.HoraFinal >= p.HoraInicial);
                    })
                    , "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"
                ),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => {
                        // Joins the selected lot ids into one comma-separated string, so ids 3 and
                        // 7 become "3,7". With nothing selected the string is empty.
                        var lotes = string.Join(",", i.AtividadeLancamentoLotes
                            .Where(j => j.IsSelected)
                            .Select(p => p.IdLote).ToList());
                        // The posting's own `Id` is passed along with the lot list to the service
                        // call.
                        var result = loteLocalizacaoService.ObterMaiorDataAtividadeLotes(lotes, i.Id);
                        // `.Result` blocks until the lookup finishes. Only the date parts are
                        // compared, and strictly, so a posting on the same day as the latest
                        // recorded date fails this rule.
                        return result.Result.Date < i.DataInicial.Date;
                    })
                    , "A data do lançamento da atividade deve ser maior que a ultima data da localização"
                ),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => 
                        atividade.Atividade.InformarRequisicao
                        ? i.Requisicoes.Any()
                        : !i.Requisicoes.Any()
                    )
                    , "Necessário informar requisições para o lançamento de atividade"
                )
            };
        }

        /// <summary>
        /// Gives the same outcome each time for the same model, unless the captured `atividade` or
        /// the service data has changed.
        /// </summary>
        public ValidationResult Validate(AtividadeLancamentoViewModel entity)
        {
            // Delegates the stored rules and the model to `ValidateAll`, which produces the
            // returned `ValidationResult`.
            return _rules.ValidateAll(entity);
        }
    }
}
