/*
 * Checks an activity entry for seedling transplanting before it is recorded. The constructor
 * builds a fixed list of rules, each pairing a condition with a Portuguese error message, and
 * Validate passes that list and the entity to ValidateAll. Several conditions read activity
 * settings from the view model given to the constructor rather than from the entity given to
 * Validate, so the two should normally be the same object. One rule queries the location service
 * while it is being checked.
 */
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
    public class TransplanteDeMudasValidator : IValidator<AtividadeLancamentoViewModel>
    {
        /// <summary>
        /// Filled once in the constructor and never changed afterwards, so every Validate call
        /// checks the same conditions in the same order.
        /// </summary>
        private readonly List<IValidationRule<AtividadeLancamentoViewModel>> _rules;

        /// <summary>
        /// The lambdas capture atividade and loteLocalizacaoService. The flags InformarLocalizacao,
        /// PermiteSemFuncionario, InformarMovimento, InformarAlvo and InformarRequisicao are read
        /// from atividade.Atividade when a rule is checked, not from the validated entity. Only
        /// items whose IsSelected is true count for lots, products, employees and Mefs. The All
        /// checks on lots pass when no lot is selected, and the Any rule on lots is what reports
        /// that case.
        /// </summary>
        public TransplanteDeMudasValidator(AtividadeLancamentoViewModel atividade, ILoteLocalizacaoService loteLocalizacaoService)
        {
            // Alvo and requisições are checked both ways: if the flag is set the value must be
            // present, and if it is clear it must be absent, under the same message. When
            // PermiteSemFuncionario is true, the employee rule passes for any count, including
            // zero. Time rules use >=, so 08:00 to 08:00 passes. Products need at least one
            // selected item, and at least one selected item must be ProducaoPropria. The date rule
            // joins the selected IdLote values with commas, excludes this entry by passing i.Id,
            // and blocks on Result. It then compares whole dates only: if the latest date is the
            // 10th, a DataInicial on the 10th fails and one on the 11th passes.
            _rules = new List<IValidationRule<AtividadeLancamentoViewModel>>
            {
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected)
                        .All(l => l.Lote.SituacaoAtividade)), "Situação do lote não permite lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i =>
                    i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(l => l.Lote.SituacaoProducao)), "Lote não se encontra em Produção"),
                new AssertionRule<AtividadeLancamentoViewModel, int?>(i => i.Empresa, new NotNullAssertion<int?>(), "Empresa é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, int?>(i => i.IdAtividade, new NotNullAssertion<int?>(), "Atividade é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, System.DateTime>(i => i.DataInicial, new NotNullAssertion<System.DateTime>(), "Data é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, System.TimeSpan>(i => i.HoraInicial, new NotNullAssertion<System.TimeSpan>(), "Hora Inicial é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, System.TimeSpan>(i => i.HoraFinal, new NotNullAssertion<System.TimeSpan>(), "Hora Final é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, IEnumerable<AtividadeLancamentoLoteViewModel>>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected), new NotNullAssertion<IEnumerable<AtividadeLancamentoLoteViewModel>>(), "Lotes é obrigatório"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).Any()), "Necessário informar lotes para a lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoProdutos.Where(j => j.IsSelected).Any(p => p.Produto.TipoNovo == TipoProduto.ProducaoPropria)), "Necessário informar um produto de produção própria para a lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => !atividade.Atividade.InformarLocalizacao || !string.IsNullOrEmpty(i.AtividadeLancamentoLocalizacao.IdLocalizacao)), "Necessário informar localização para a lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => !atividade.Atividade.PermiteSemFuncionario ? i.AtividadeLancamentoFuncionarios.Any(j =>j.IsSelected) : i.AtividadeLancamentoFuncionarios.Count(j => j.IsSelected) >= 0), "Necessário informar funcionários para a lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => !atividade.Atividade.InformarMovimento || i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(p => p.QuantidadeMovimento > 0)), "Necessário informar a quantidade de movimento dos lotes para a lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.InformarAlvo ? i.IdAlvo.HasValue : !i.IdAlvo.HasValue), "Necessário informar alvo para a lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.HoraFinal >= i.HoraInicial), "O horário final do lançamento da atividade deve ser maior que o horário inicial"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => !i.AtividadeLancamentoFuncionarios.Any(j => j.IsSelected) || i.AtividadeLancamentoFuncionarios.Where(j => j.IsSelected).All(p => p.HoraFinal >= p.HoraInicial)), "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => !i.AtividadeLancamentoMefs.Any(j => j.IsSelected) || i.AtividadeLancamentoMefs.Where(j => j.IsSelected).All(p => p.HoraFinal >= p.HoraInicial)), "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoProdutos.Any(j => j.IsSelected)), "Para realizar o transplante é preciso informar um produto manualmente"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => loteLocalizacaoService.ObterMaiorDataAtividadeLotes(string.Join(",", i.AtividadeLancamentoLotes.Where(j => j.IsSelected).Select(p => p.IdLote).ToList()), i.Id).Result.Date < i.DataInicial.Date), "A data do lançamento da atividade deve ser maior que a ultima data da localização"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.InformarRequisicao ? i.Requisicoes.Any() : !i.Requisicoes.Any()), "Necessário informar requisições para o lançamento de atividade")
            };
        }

        /// <summary>
        /// Uses only the rules built in the constructor, so the settings flags still come from the
        /// constructor's view model even when a different entity is passed in.
        /// </summary>
        public ValidationResult Validate(AtividadeLancamentoViewModel entity)
        {
            // Returns the ValidationResult that ValidateAll builds from the rule list for this
            // entity.
            return _rules.ValidateAll(entity);
        }
    }
}
