/*
 * Checks an activity-launch view model against a fixed list of rules before it is accepted. The
 * constructor builds all the rules once. They close over two inputs: the view model given to the
 * constructor, whose Atividade flags decide which optional data is required, and a lot-location
 * service asked for the latest date already recorded for the selected lots. Most rules look only
 * at items whose IsSelected flag is set, so unselected lots, employees and Mefs are ignored.
 * Requisitions, like the target, must be present exactly when the activity asks for them and
 * absent otherwise.
 */
using System;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Specifications;
using FENLEVIA.App.Specifications.Assertions;
using FENLEVIA.App.Validation;
using System.Collections.Generic;
using System.Linq;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Validators;

namespace FENLEVIA.App.Services.Validators
{
    /// <summary>
    /// An instance is tied to one activity's settings, so a validator built for one activity should
    /// not be reused for an entity of another activity.
    /// </summary>
    public class DivisaoValidator : IValidator<AtividadeLancamentoViewModel>
    {
        /// <summary>
        /// Filled once in the constructor and not reassigned afterwards. It holds specification
        /// rules, each paired with a message, and assertion rules that pick a property and assert
        /// that it is not null.
        /// </summary>
        private readonly List<IValidationRule<AtividadeLancamentoViewModel>> _rules;

        /// <summary>
        /// The flag checks read atividade.Atividade from this parameter, not from the entity passed
        /// to Validate, so both are expected to describe the same activity. The service is called
        /// only when the date rule is evaluated, not here.
        /// </summary>
        public DivisaoValidator(AtividadeLancamentoViewModel atividade, ILoteLocalizacaoService loteLocalizacaoService)
        {
            // Define as regrar para validação
            _rules = new List<IValidationRule<AtividadeLancamentoViewModel>>
            {
                new ValidationRule<AtividadeLancamentoViewModel>(
                   new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes.Where(j=>j.IsSelected).All(l=>l.Lote.SituacaoAtividade)), "Situação do lote não permite lançamento da lançamento da atividade"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                   new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes.Where(j=>j.IsSelected).All(l=>l.Lote.SituacaoProducao)), "Lote não se encontra em Produção"),

                new AssertionRule<AtividadeLancamentoViewModel, int?>(
                    i => i.Empresa,
                    new NotNullAssertion<int?>(), "Empresa é obrigatório"),

                new AssertionRule<AtividadeLancamentoViewModel, int?>(
                    i => i.IdAtividade,
                    new NotNullAssertion<int?>(), "Atividade é obrigatório"),

                new AssertionRule<AtividadeLancamentoViewModel, DateTime>(
                    i => i.DataInicial,
                    new NotNullAssertion<DateTime>(), "Data é obrigatório"),

                new AssertionRule<AtividadeLancamentoViewModel, System.TimeSpan>(
                    i => i.HoraInicial,
                    new NotNullAssertion<System.TimeSpan>(), "Hora Inicial é obrigatório"),

                new AssertionRule<AtividadeLancamentoViewModel, System.TimeSpan>(
                    i => i.HoraFinal,
                    new NotNullAssertion<System.TimeSpan>(), "Hora Final é obrigatório"),

                new AssertionRule<AtividadeLancamentoViewModel, IEnumerable<AtividadeLancamentoLoteViewModel>>(
                    i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected),
                    new NotNullAssertion<IEnumerable<AtividadeLancamentoLoteViewModel>>(), "Lotes é obrigatório"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                        i => i.AtividadeLancamentoLotes.Any(j => j.IsSelected)),  "Necessário informar lotes para a lançamento da lançamento da atividade"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                        i =>
                        {
                            // When the activity does not allow a launch without employees, at
                            // least one selected employee is required.
                            if (!atividade.Atividade.PermiteSemFuncionario)
                            {
                                return i.AtividadeLancamentoFuncionarios.Any(j => j.IsSelected);
                            }

                            // Otherwise the rule passes whatever is selected, since a count is
                            // never negative.
                            return i.AtividadeLancamentoFuncionarios.Count(j => j.IsSelected) >= 0;
                        }),  "Necessário informar funcionários para a lançamento da lançamento da atividade"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                        i =>
                        {
                            // Movement quantities are checked only when the activity asks for
                            // them.
                            if (!atividade.Atividade.InformarMovimento)
                            {
                                return true;
                            }

                            // Each selected lot needs a quantity above zero, so a lot with 0
                            // fails. With no lot selected, All returns true, which leaves that
                            // case to the rule that demands at least one selected lot.
                            return i.AtividadeLancamentoLotes.Where(j=>j.IsSelected).All(p=>p.QuantidadeMovimento > 0);
                        }),  "Necessário informar a quantidade de movimento dos lotes para a lançamento da lançamento da atividade"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                        i =>
                        {
                            if (!atividade.Atividade.InformarAlvo)
                            {
                                // The target must match the flag both ways: when the activity does
                                // not take a target, a filled IdAlvo also fails and is reported
                                // with the same message.
                                return !i.IdAlvo.HasValue;
                            }

                            return i.IdAlvo.HasValue;
                        }),  "Necessário informar alvo para a lançamento da lançamento da atividade"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                        i =>
                        {
                            // Location is checked only when InformarLocalizacao is set; in that
                            // case a null or empty IdLocalizacao fails.
                            return atividade.Atividade.InformarLocalizacao ? !string.IsNullOrEmpty(i.AtividadeLancamentoLocalizacao.IdLocalizacao) : true;
                        }), "Necessário informar localização para a lançamento da lançamento da atividade"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                        i => i.HoraFinal >= i.HoraInicial), "O horário final do lançamento da atividade deve ser maior que o horário inicial"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                        i =>
                        {
                            // With no selected employee there are no times to compare, so the rule
                            // passes.
                            if (!i.AtividadeLancamentoFuncionarios.Any(j=>j.IsSelected))
                            {
                                return true;
                            }

                            // Equal times pass: an employee from 08:00 to 08:00 is accepted, while
                            // 09:00 to 08:00 fails.
                            return i.AtividadeLancamentoFuncionarios.Where(j => j.IsSelected).All(p => p.HoraFinal >= p.HoraInicial);
                        }), "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                        i =>
                        {
                            // Applies the same time-order check as for employees, this time to the
                            // selected Mefs, and passes when none is selected.
                            if (!i.AtividadeLancamentoMefs.Any(j=>j.IsSelected))
                            {
                                return true;
                            }

                            return i.AtividadeLancamentoMefs.Where(j => j.IsSelected).All(p => p.HoraFinal >= p.HoraInicial);
                        }), "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                        i =>
                        { var maiorData = loteLocalizacaoService
                            .ObterMaiorDataAtividadeLotes(string.Join(",", i.AtividadeLancamentoLotes
                                .Where(j => j.IsSelected)
                                .Select(p => p.IdLote).ToList()), i.Id).Result;

                            // The selected lot ids are joined with commas (lots 3 and 7 become
                            // "3,7") and sent along with the launch Id, and .Result blocks until
                            // the service answers. Only the date parts are compared, so a latest
                            // date on the same day as DataInicial fails, and DataInicial must fall
                            // at least one day later.
                            return maiorData.Date < i.DataInicial.Date; }), "A data do lançamento da atividade deve ser maior que a ultima data da localização"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                        i => atividade.Atividade.InformarRequisicao ? i.Requisicoes.Any() : !i.Requisicoes.Any()), "Necessário informar requisições para o lançamento de atividade")
            };
        }

        /// <summary>
        /// Valida a entrada e retorna um novo validation <see cref="ValidationResult"/>.
        /// </summary>
        /// <param name="entity">A entrada.</param>
        /// <returns>Retorna o resultado da validação</returns>
        public ValidationResult Validate(AtividadeLancamentoViewModel entity)
        {
            // The outcome comes from ValidateAll over the rules built in the constructor, so
            // changing that list changes what is checked here.
            return _rules.ValidateAll(entity);
        }
    }
}
