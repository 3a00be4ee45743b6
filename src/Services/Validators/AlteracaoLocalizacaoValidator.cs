/*
 * Builds the persistence check for an activity launch that changes lot location: the constructor
 * assembles a fixed list of rules, and Validate runs them through ValidateAll against a view
 * model. Most rules read the validated entity, but the activity flags (PermiteSemFuncionario,
 * InformarMovimento, InformarAlvo, InformarRequisicao) are read from the model passed to the
 * constructor, so each instance is tied to that model. One rule queries the location service for
 * the latest activity date of the selected lots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Validators;
using FENLEVIA.App.Validation;
using FENLEVIA.App.Specifications;
using FENLEVIA.App.Specifications.Assertions;

namespace FENLEVIA.App.Services.Validators
{
    public class AlteracaoLocalizacaoValidator : IValidator<AtividadeLancamentoViewModel>
    {
        /// <summary>
        /// Built once in the constructor and not reassigned afterwards, so every call to Validate
        /// applies the same set of rules.
        /// </summary>
        private readonly List<IValidationRule<AtividadeLancamentoViewModel>> _rules;

        /// <summary>
        /// The atividade argument supplies the activity settings that switch rules on or off, while
        /// the entity given to Validate supplies the values checked; loteLocalizacaoService is
        /// captured for the last-location-date rule.
        /// </summary>
        public AlteracaoLocalizacaoValidator(AtividadeLancamentoViewModel atividade, ILoteLocalizacaoService loteLocalizacaoService)
        {
            // Only lots, employees and MEFs with IsSelected are counted. Flag-driven rules demand
            // an exact match: with InformarAlvo set IdAlvo must be present, without it IdAlvo must
            // be null, and InformarRequisicao works the same way with Requisicoes. Time checks
            // allow equal start and end, so 08:00 to 08:00 passes. The planting date check
            // compares full DateTime values, while the location check compares only the Date part
            // and is strict: selected lots 5 and 9 are sent as "5,9" with the launch Id, and if
            // the latest returned date falls on the same day as DataInicial the rule fails. That
            // call blocks on Result.
            _rules = new List<IValidationRule<AtividadeLancamentoViewModel>>
            {
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i=> i.AtividadeLancamentoLotes.Where(j=> j.IsSelected).All(l=> l.Lote.SituacaoAtividade)), "Situação do lote não permite lançamento de atividade"),
                new AssertionRule<AtividadeLancamentoViewModel, int?>(i => i.Empresa, new NotNullAssertion<int?>(), "Empresa é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, int?>(i => i.IdAtividade, new NotNullAssertion<int?>(), "Atividade é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, DateTime>(i => i.DataInicial, new NotNullAssertion<DateTime>(), "Data é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, TimeSpan>(i => i.HoraInicial, new NotNullAssertion<TimeSpan>(), "Hora Inicial é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, TimeSpan>(i => i.HoraFinal, new NotNullAssertion<TimeSpan>(), "Hora Final é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, IEnumerable<AtividadeLancamentoLoteViewModel>>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected), new NotNullAssertion<IEnumerable<AtividadeLancamentoLoteViewModel>>(), "Lotes é obrigatório"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i=> i.AtividadeLancamentoLotes.Any(j=> j.IsSelected)), "Necessário informar lotes para o lançamento de atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i=> !string.IsNullOrEmpty(i.AtividadeLancamentoLocalizacao.IdLocalizacao)), "Necessário informar localização para o lançamento de atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i=>
                    atividade.Atividade.PermiteSemFuncionario ? (i.AtividadeLancamentoFuncionarios.Where(j=>j.IsSelected).Count() >= 0) : i.AtividadeLancamentoFuncionarios.Any(j=> j.IsSelected)), "Necessário informar funcionários para o lançamento de atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i=> atividade.Atividade.InformarMovimento ? i.AtividadeLancamentoLotes.Where(j=> j.IsSelected).All(p=> p.QuantidadeMovimento > 0) : true), "Necessário informar a quantidade de movimento dos lotes para o lançamento de atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i=>
                    atividade.Atividade.InformarAlvo ? i.IdAlvo != null : i.IdAlvo == null), "Necessário informar alvo para o lançamento de atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i=> i.HoraFinal >= i.HoraInicial), "O horário final do lançamento da atividade deve ser maior que o horário inicial"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i=>
                    i.AtividadeLancamentoFuncionarios.Any(j=> j.IsSelected) ? (i.AtividadeLancamentoFuncionarios.Where(j=>j.IsSelected).All(p=> p.HoraFinal >= p.HoraInicial)) : true), "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i=>
                    i.AtividadeLancamentoMefs.Any(j=> j.IsSelected) ? (i.AtividadeLancamentoMefs.Where(j=>j.IsSelected).All(p=> p.HoraFinal >= p.HoraInicial)) : true), "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i=> i.AtividadeLancamentoLotes.Where(j=> j.IsSelected).All(p=> p.Lote.PlantioData < i.DataInicial)), "A data do lançamento da atividade deve ser maior que a data de plantio dos lotes"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i=> loteLocalizacaoService.ObterMaiorDataAtividadeLotes(string.Join(",",i.AtividadeLancamentoLotes.Where(j=> j.IsSelected).Select(p=> p.IdLote).ToList()), i.Id).Result.Date < i.DataInicial.Date), "A data do lançamento da atividade deve ser maior que a ultima data da localização"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i=> atividade.Atividade.InformarRequisicao ? i.Requisicoes.Any() : !i.Requisicoes.Any()), "Necessário informar requisições para o lançamento de atividade")
            };
        }

        /// <summary>
        /// Passes the entity to ValidateAll over the rule list and returns the ValidationResult it
        /// builds; the service query in the date rule sits inside a rule expression, so it runs
        /// when the rules are evaluated, not at construction.
        /// </summary>
        public ValidationResult Validate(AtividadeLancamentoViewModel entity)
        {
            return _rules.ValidateAll(entity);
        }
    }
}
