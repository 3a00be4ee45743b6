/*
 * Checks a planting activity entry view model against a fixed list of rules, most of them built
 * over its selected lots, employees, machines and requisitions. The constructor builds every rule
 * once. The rules capture the view model passed to the constructor, which supplies the activity's
 * flags, and the entry service, which looks up existing plantings. Validate then runs that list
 * against the entity it receives, so the flags come from the constructor's argument while all
 * other values come from the validated entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Specifications;
using FENLEVIA.App.Specifications.Assertions;
using FENLEVIA.App.Validation;
using FENLEVIA.App.Validators;

namespace FENLEVIA.App.Services.Validators
{
    /// <summary>
    /// Validator for entries of the planting standard activity; each rule pairs a check with the
    /// Portuguese message reported when it fails.
    /// </summary>
    public class PlantioValidator : IValidator<AtividadeLancamentoViewModel>
    {
        /// <summary>
        /// Built once in the constructor and only read afterwards.
        /// </summary>
        private readonly List<IValidationRule<AtividadeLancamentoViewModel>> _rules;

        /// <summary>
        /// Both arguments are captured by the rule lambdas rather than copied, so flag values and
        /// service state are read each time a rule expression runs.
        /// </summary>
        public PlantioValidator(AtividadeLancamentoViewModel atividade, IAtividadeLancamentoService atividadeLancamentoService)
        {
            // Notes on the rules below. When PermiteSemFuncionario is set, the Count() >= 0 test
            // always passes, so employees become optional. InformarAlvo and InformarRequisicao
            // work both ways: the value is required when the flag is set and must be absent when
            // it is not. Hour checks use >=, so equal start and end times pass. The duplicate
            // check joins the selected lot ids, for example 3 and 7 into "3,7", and blocks on the
            // service task with .Result. The same-company rule needs exactly one distinct company,
            // so it also fails when no lot is selected.
            _rules = new List<IValidationRule<AtividadeLancamentoViewModel>>
            {
                new AssertionRule<AtividadeLancamentoViewModel, int?>(i => i.Empresa, new NotNullAssertion<int?>(), "Empresa é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, int?>(i => i.IdAtividade, new NotNullAssertion<int?>(), "Atividade é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, DateTime>(i => i.DataInicial, new NotNullAssertion<DateTime>(), "Data é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, TimeSpan>(i => i.HoraInicial, new NotNullAssertion<TimeSpan>(), "Hora Inicial é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, TimeSpan>(i => i.HoraFinal, new NotNullAssertion<TimeSpan>(), "Hora Final é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, IEnumerable<AtividadeLancamentoLoteViewModel>>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected), new NotNullAssertion<IEnumerable<AtividadeLancamentoLoteViewModel>>(), "Lotes é obrigatório"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).Any()), "Necessário informar lotes para a lançamento da atividade"),                
                new AssertionRule<AtividadeLancamentoViewModel, string>(i => i.AtividadeLancamentoLocalizacao.IdLocalizacao, new NotNullAssertion<string>(), "Localização é obrigatório"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.PermiteSemFuncionario ? i.AtividadeLancamentoFuncionarios.Where(j => j.IsSelected).Count() >= 0 : i.AtividadeLancamentoFuncionarios.Where(j => j.IsSelected).Any()), "Necessário informar funcionários para a lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.InformarMovimento ? i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(p => p.QuantidadeMovimento > decimal.Zero) : true ), "Necessário informar a quantidade de movimento dos lotes para a lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.InformarAlvo ? i.IdAlvo.HasValue : !i.IdAlvo.HasValue), "Necessário informar alvo para a lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.HoraFinal >= i.HoraInicial), "O horário final do lançamento da atividade deve ser maior que o horário inicial"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoFuncionarios.Any(j => j.IsSelected) ? i.AtividadeLancamentoFuncionarios.Where(j => j.IsSelected).All(p => p.HoraFinal >= p.HoraInicial) : true), "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoMefs.Any(j => j.IsSelected) ? i.AtividadeLancamentoMefs.Where(j => j.IsSelected).All(p => p.HoraFinal >= p.HoraInicial) : true), "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(p => p.Lote.IdSituacao == 0)), "Todos os lotes devem estar com a situação \"PROGRAMADO\""),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => !(atividadeLancamentoService.VerificaJaExisteAtividade(string.Join<int>(",", (i.AtividadeLancamentoLotes.Where(j => j.IsSelected).Select(p => p.IdLote)).ToList()), i.Id, AtividadePadrao.Plantio).Result)), "Já existe uma atividade de PLANTIO para este lote de produção"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).ToList().Select(p => p.Lote.Empresa).Distinct().Count() == 1), "Selecione apenas lotes da mesma empresa"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.InformarRequisicao ? i.Requisicoes.Any() : !i.Requisicoes.Any()), "Necessário informar requisições para o lançamento de atividade"),
            };
        }


        /// <summary>
        /// The same instance can validate several entities, but the activity flags stay those of
        /// the constructor's view model.
        /// </summary>
        public ValidationResult Validate(AtividadeLancamentoViewModel entity)
        {
            // Delegates to the ValidateAll extension over the rule list, which builds the returned
            // result.
            return _rules.ValidateAll(entity);
        }
    }
}
