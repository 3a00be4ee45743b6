/*
 * Checks an activity-launch view model against a fixed list of rules built once in the
 * constructor, each pairing a condition with a Portuguese error message. Several conditions read
 * flags from the activity passed to the constructor rather than from the model later validated, so
 * an instance is tied to that activity. One rule asks the lot-location service for the latest
 * activity date of the selected lots. Validate hands the whole list and the model to ValidateAll
 * and returns its ValidationResult.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Specifications;
using FENLEVIA.App.Specifications.Assertions;
using FENLEVIA.App.Validation;
using FENLEVIA.App.Validators;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLEVIA.App.Services.Validators
{
    /// <summary>
    /// Checks activity launches, with rules that follow the flags of one given activity's
    /// Atividade.
    /// </summary>
    public class PackingValidator : IValidator<AtividadeLancamentoViewModel>
    {
        /// <summary>
        /// Filled only in the constructor and never changed afterwards, so every call to Validate
        /// checks the same rules.
        /// </summary>
        private readonly List<IValidationRule<AtividadeLancamentoViewModel>> _rules;

        /// <summary>
        /// The atividade and loteLocalizacaoService arguments are captured by the rule lambdas,
        /// which run only when a rule is evaluated. Its Atividade flags InformarLocalizacao,
        /// PermiteSemFuncionario, InformarMovimento, InformarAlvo and InformarRequisicao are
        /// therefore read at validation time, from this object and not from the validated model.
        /// </summary>
        public PackingValidator(AtividadeLancamentoViewModel atividade, ILoteLocalizacaoService loteLocalizacaoService)
        {
            // Most rules look only at items whose IsSelected is true. The alvo and requisição
            // rules must match their flag both ways: with InformarAlvo false, a present IdAlvo
            // fails, and with InformarRequisicao false, any requisição fails. The date rule joins
            // the selected lot ids with commas, so lots "A" and "B" become "A,B", and sends that
            // with the model Id to ObterMaiorDataAtividadeLotes. It waits on the returned task's
            // Result. Only calendar dates are compared, and strictly, so a latest date on the same
            // day as DataInicial fails.
            _rules = new List<IValidationRule<AtividadeLancamentoViewModel>>
            {
                new ValidationRule<AtividadeLancamentoViewModel>(
                   new ExpressionSpecification<AtividadeLancamentoViewModel>(
                       i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(l => l.Lote.SituacaoAtividade)), "Situação do lote não permite lançamento da atividade"),

                new AssertionRule<AtividadeLancamentoViewModel, int?>(
                    i => i.Empresa,
                    new NotNullAssertion<int?>(), "Empresa é obrigatório"),

                new AssertionRule<AtividadeLancamentoViewModel, int?>(
                    i => i.IdAtividade,
                    new NotNullAssertion<int?>(), "Atividade é obrigatório"),

                new AssertionRule<AtividadeLancamentoViewModel, DateTime>(
                    i => i.DataInicial,
                    new NotNullAssertion<DateTime>(), "Data é obrigatório"),

                new AssertionRule<AtividadeLancamentoViewModel, TimeSpan>(
                    i => i.HoraInicial,
                    new NotNullAssertion<TimeSpan>(), "Hora Inicial é obrigatório"),

                new AssertionRule<AtividadeLancamentoViewModel, TimeSpan>(
                    i => i.HoraFinal,
                    new NotNullAssertion<TimeSpan>(), "Hora Final é obrigatório"),

                new AssertionRule<AtividadeLancamentoViewModel, IEnumerable<AtividadeLancamentoLoteViewModel>>(
                    i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected),
                    new NotNullAssertion<IEnumerable<AtividadeLancamentoLoteViewModel>>(), "Lotes é obrigatório"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                   new ExpressionSpecification<AtividadeLancamentoViewModel>(
                       i => i.AtividadeLancamentoLotes.Any(j => j.IsSelected)), "Necessário informar lotes para a lançamento da atividade"),

                 new ValidationRule<AtividadeLancamentoViewModel>(
                   new ExpressionSpecification<AtividadeLancamentoViewModel>(
                       i => i.AtividadeLancamentoProdutos.Any(j => j.IsSelected)), "Necessário informar produto para a lançamento da atividade"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                   new ExpressionSpecification<AtividadeLancamentoViewModel>(
                       i => atividade.Atividade.InformarLocalizacao ? !string.IsNullOrEmpty(i.AtividadeLancamentoLocalizacao.IdLocalizacao) : true ),"Necessário informar localização para a lançamento da atividade"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                   new ExpressionSpecification<AtividadeLancamentoViewModel>(
                       i => !atividade.Atividade.PermiteSemFuncionario
                            ? i.AtividadeLancamentoFuncionarios.Any(j => j.IsSelected)
                            : i.AtividadeLancamentoFuncionarios.Where(j => j.IsSelected).Count() >= 0),
                   "Necessário informar funcionários para a lançamento da atividade"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                   new ExpressionSpecification<AtividadeLancamentoViewModel>(
                       i => !atividade.Atividade.InformarMovimento || i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(p => p.QuantidadeMovimento > 0)),
                   "Necessário informar a quantidade de movimento dos lotes para a lançamento da atividade"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                   new ExpressionSpecification<AtividadeLancamentoViewModel>(
                       i => !atividade.Atividade.InformarAlvo ? !i.IdAlvo.HasValue : i.IdAlvo.HasValue),
                     "Necessário informar alvo para a lançamento da atividade"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                       i => i.HoraFinal >= i.HoraInicial),
                     "O horário final do lançamento da atividade deve ser maior que o horário inicial"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                   new ExpressionSpecification<AtividadeLancamentoViewModel>(
                       i => !i.AtividadeLancamentoFuncionarios.Any(j => j.IsSelected) || i.AtividadeLancamentoFuncionarios.Where(j => j.IsSelected).All(p => p.HoraFinal >= p.HoraInicial)),
                     "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"),

                 new ValidationRule<AtividadeLancamentoViewModel>(
                   new ExpressionSpecification<AtividadeLancamentoViewModel>(
                       i => !i.AtividadeLancamentoMefs.Any(j => j.IsSelected) || i.AtividadeLancamentoMefs.Where(j => j.IsSelected).All(p => p.HoraFinal >= p.HoraInicial)),
                     "O horário final do funcionariodo lançamento da atividade deve ser maior que o horário inicial"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                   new ExpressionSpecification<AtividadeLancamentoViewModel>(
                       i => loteLocalizacaoService.ObterMaiorDataAtividadeLotes((string.Join(",", i.AtividadeLancamentoLotes.Where(j => j.IsSelected).Select(p => p.IdLote).ToList())),i.Id).Result.Date < i.DataInicial.Date),
                     "A data do lançamento da atividade deve ser maior que a ultima data da localização"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                   new ExpressionSpecification<AtividadeLancamentoViewModel>(
                        i => atividade.Atividade.InformarRequisicao ? i.Requisicoes.Any() : !i.Requisicoes.Any()),
                   "Necessário informar requisições para o lançamento de atividade")
            };
        }

        /// <summary>
        /// The order, stopping and merging of rule results are decided by ValidateAll; this method
        /// adds nothing beyond passing the stored rules and the entity.
        /// </summary>
        public ValidationResult Validate(AtividadeLancamentoViewModel entity) => _rules.ValidateAll(entity);
    }
}
