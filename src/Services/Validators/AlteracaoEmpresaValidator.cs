/*
 * Checks an activity posting view model by running a fixed list of rules, each pairing a condition
 * with a message. The constructor builds every rule once and captures the activity passed to it
 * and a lot-location service. Validate later hands the model it receives to ValidateAll over that
 * list. The flags that switch rules on, such as InformarLocalizacao or InformarAlvo, are read from
 * the constructor's activity and not from the model being validated, so results depend on both
 * objects.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Specifications;
using FENLEVIA.App.Specifications.Assertions;
using FENLEVIA.App.Validation;
using FENLEVIA.App.Validators;
using System.Collections.Generic;
using System.Linq;

namespace FENLEVIA.App.Services.Validators
{
    /// <summary>
    /// Implements IValidator for AtividadeLancamentoViewModel. Because the rules keep references to
    /// the constructor arguments, an instance reflects the settings of the activity it was built
    /// with for as long as it is used.
    /// </summary>
    public class AlteracaoEmpresaValidator : IValidator<AtividadeLancamentoViewModel>
    {
        /// <summary>
        /// Rules in the order they were added. Each holds either a predicate over the whole model
        /// or an assertion on one selected value, together with the message it reports.
        /// </summary>
        private readonly List<IValidationRule<AtividadeLancamentoViewModel>> _rules;

        /// <summary>
        /// Nothing is evaluated here; the lambdas run only when Validate is called. The
        /// loteLocalizacaoService is called only by the location-date rule, and only when
        /// InformarLocalizacao is set, because the || short-circuits first.
        /// </summary>
        public AlteracaoEmpresaValidator(AtividadeLancamentoViewModel atividade, ILoteLocalizacaoService loteLocalizacaoService)
        {
            // Most rules look only at lots whose IsSelected is true, so unselected lots never fail
            // a check. With no lot selected, the situation, movement and planting-date checks pass
            // trivially, and only the at-least-one-lot rule reports it. The target and requisition
            // rules work both ways: with InformarAlvo set, a missing IdAlvo fails, and with it
            // unset, a present IdAlvo fails. With PermiteSemFuncionario set, any number of
            // employees passes, zero included. Posting times compare with >=, so 08:00 to 08:00
            // passes. Planting dates must be strictly before DataInicial, time of day included.
            _rules = new List<IValidationRule<AtividadeLancamentoViewModel>>()
            {
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(l => l.Lote.SituacaoAtividade)), AppResources.ValidationMessageSituacaoLoteNaoPermiteAtividade),

                new AssertionRule<AtividadeLancamentoViewModel, int?>(
                    i => i.Empresa,
                    new NotNullAssertion<int?>(),
                    AppResources.ValidationEmpresaObrigatorio
                    ),

                new AssertionRule<AtividadeLancamentoViewModel, int?>(
                    i => i.IdAtividade,
                    new NotNullAssertion<int?>(),
                    AppResources.ValidationAtividadeObrigatorio
                    ),

                new AssertionRule<AtividadeLancamentoViewModel, System.DateTime>(
                    i => i.DataInicial,
                    new NotNullAssertion<System.DateTime>(),
                    AppResources.ValidationDataObrigatorio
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
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).Any()), "Necessário informar lotes para o lançamento de atividade"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i => atividade.Atividade.InformarLocalizacao ? !string.IsNullOrEmpty(i.AtividadeLancamentoLocalizacao.IdLocalizacao) : true), "Necessário informar localização para a lançamento de atividade"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i => atividade.Atividade.PermiteSemFuncionario ? i.AtividadeLancamentoFuncionarios.Count() >= 0 : i.AtividadeLancamentoFuncionarios.Any()), "Necessário informar funcionários para a lançamento de atividade"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i => atividade.Atividade.InformarMovimento ? i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(p => p.QuantidadeMovimento > 0) : true), "Necessário informar a quantidade de movimento dos lotes para o lançamento de atividade"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i => atividade.Atividade.InformarAlvo ? i.IdAlvo.HasValue : !i.IdAlvo.HasValue), "Necessário informar alvo para o lançamento de atividade"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i => i.HoraFinal >= i.HoraInicial), "O horário final do lançamento da atividade deve ser maior que o horário inicial"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i =>
                    {
                        // An empty employee list passes. Otherwise each entry's HoraFinal must be
                        // at or after its HoraInicial, so 07:00 to 07:00 passes and 09:00 to 08:00
                        // fails.
                        if (!i.AtividadeLancamentoFuncionarios.Any())
                            return true;

                        return i.AtividadeLancamentoFuncionarios.All(p => p.HoraFinal >= p.HoraInicial);
                    }), "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i =>
                    {
                        // Applies the same per-entry time check to the AtividadeLancamentoMefs
                        // entries, and an empty list passes.
                        if (!i.AtividadeLancamentoMefs.Any())
                            return true;

                        return i.AtividadeLancamentoMefs.All(p => p.HoraFinal >= p.HoraInicial);
                    }), "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(p => p.Lote.PlantioData < i.DataInicial)), "A data do lançamento da atividade deve ser maior que a data de plantio dos lotes"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => !atividade.Atividade.InformarLocalizacao || loteLocalizacaoService.ObterMaiorDataAtividadeLotes(string.Join(",", i.AtividadeLancamentoLotes.Where(j => j.IsSelected).Select(p=>p.IdLote).ToList()),i.Id).Result.Date < i.DataInicial.Date), 
                    "A data do lançamento da atividade deve ser maior que a ultima data da localização"),
                
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.InformarRequisicao ? i.Requisicoes.Any() : !i.Requisicoes.Any()), 
                    "Necessário informar requisições para o lançamento de atividade"),
            };
        }

        public ValidationResult Validate(AtividadeLancamentoViewModel entity)
        {
            // When the activity type asks for a location, the selected lot ids are joined with
            // commas, e.g. lots 7 and 9 become "7,9", and the record's own Id is passed along. The
            // latest date returned must fall on an earlier calendar day than DataInicial. Only the
            // date parts are compared, so the same day fails. When no location is required, this
            // rule passes.
            return _rules.ValidateAll(entity);
        }
    }
}
