/*
 * Checks an activity entry view model against a fixed set of rules. The constructor builds every
 * rule once. Rules that depend on the activity's settings read those flags from the view model
 * given to the constructor, not from the one later passed to Validate, so an instance should be
 * built for the entry it will check. Validate hands the entity to the rule list's ValidateAll and
 * returns its ValidationResult. Lots, products, employees and Mefs entries count only when marked
 * IsSelected.
 */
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
    /// Implements IValidator for AtividadeLancamentoViewModel and keeps no state besides the rule
    /// list.
    /// </summary>
    public class ColheitaValidator : IValidator<AtividadeLancamentoViewModel>
    {
        /// <summary>
        /// Filled once in the constructor and not changed afterwards, so repeated Validate calls
        /// run the same rules.
        /// </summary>
        private readonly List<IValidationRule<AtividadeLancamentoViewModel>> _rules;
        /// <summary>
        /// The argument is used only for its Atividade flags. Its Atividade must be non-null
        /// whenever a flag-dependent rule runs, because those lambdas dereference it.
        /// </summary>
        public ColheitaValidator(AtividadeLancamentoViewModel atividade)
        {
            // Rules are listed in the order they are handed to ValidateAll. Filters over selected
            // items use All, which is true for an empty set, so the lot-state rules pass when no
            // lot is selected; the later Any check on lots covers that case. Several flag rules
            // work both ways: with InformarAlvo false, an entry carrying IdAlvo 5 fails, and with
            // InformarRequisicao false, any requisition fails. Products need at least one selected
            // item with Quantidade above zero, not every one.
            _rules = new List<IValidationRule<AtividadeLancamentoViewModel>>
            {
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(l => l.Lote.SituacaoAtividade)), "Situação do lote não permite lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(l => l.Lote.SituacaoProducao)), "Lote não se encontra em Produção"),
                new AssertionRule<AtividadeLancamentoViewModel, int?>(i => i.Empresa, new NotNullAssertion<int?>(), "Empresa é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, int?>(i => i.IdAtividade, new NotNullAssertion<int?>(), "Atividade é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, DateTime>(i => i.DataInicial, new NotNullAssertion<DateTime>(), "Data é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, TimeSpan>(i => i.HoraInicial, new NotNullAssertion<TimeSpan>(), "Hora Inicial é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, TimeSpan>(i => i.HoraFinal, new NotNullAssertion<TimeSpan>(), "Hora Final é obrigatório"),
                new AssertionRule<AtividadeLancamentoViewModel, IEnumerable<AtividadeLancamentoLoteViewModel>>(i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected), new NotNullAssertion<IEnumerable<AtividadeLancamentoLoteViewModel>>(), "Lotes é obrigatório"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoLotes.Any(j => j.IsSelected)), "Necessário informar lotes para o lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoProdutos.Any(j => j.IsSelected)), "Necessário informar produtos para o lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.InformarLocalizacao ? !string.IsNullOrEmpty(i.AtividadeLancamentoLocalizacao.IdLocalizacao) : true), "Necessário informar localização para o lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => !atividade.Atividade.PermiteSemFuncionario ? i.AtividadeLancamentoFuncionarios.Any(j => j.IsSelected) : i.AtividadeLancamentoFuncionarios.Count(j => j.IsSelected) >= 0), "Necessário informar funcionários para o lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.InformarMovimento ? i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(p => p.QuantidadeMovimento > 0) : true), "Necessário informar a quantidade de movimento dos lotes para o lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.InformarAlvo ? i.IdAlvo.HasValue : !i.IdAlvo.HasValue), "Necessário informar alvo para o lançamento da atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.HoraFinal >= i.HoraInicial), "O horário final do lançamento da atividade deve ser maior que o horário inicial"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i =>
                {
                    // With no selected employees there are no times to compare, so the rule
                    // passes. Whether employees are required at all is decided by the
                    // PermiteSemFuncionario rule.
                    if (!i.AtividadeLancamentoFuncionarios.Any(j => j.IsSelected)) { return true; }
                    // Equal times pass: a selected employee from 08:00 to 08:00 satisfies the >=
                    // comparison.
                    return i.AtividadeLancamentoFuncionarios.Where(j => j.IsSelected).All(p => p.HoraFinal >= p.HoraInicial);
                }), "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i =>
                {
                    // Same shape as the employee check, applied to the selected Mefs entries; none
                    // selected means the rule passes.
                    if (!i.AtividadeLancamentoMefs.Any(j => j.IsSelected)) { return true; }
                    // Each selected Mefs entry must end at or after its start, so 09:00 to 08:30
                    // fails.
                    return i.AtividadeLancamentoMefs.Where(j => j.IsSelected).All(p => p.HoraFinal >= p.HoraInicial);
                }), "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoProdutos.Where(j => j.IsSelected).Any(p => p.Quantidade > 0)), "Necessário informar a quantidade de colheita"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.InformarRequisicao ? i.Requisicoes.Any() : !i.Requisicoes.Any()), "Necessário informar requisições para o lançamento de atividade"),
                new ValidationRule<AtividadeLancamentoViewModel>(new ExpressionSpecification<AtividadeLancamentoViewModel>(i => !atividade.Atividade.QRCodeNumeroLoteReservado || !i.AtividadeLancamentoProdutos.Where(j => j.IsSelected).Any(j => string.IsNullOrEmpty(j.QRCodeNumeroLoteReservado))), FENLEVIA.App.Resources.AppResources.MensagemLeituraQRCodeNumeroLoteReservadoObrigatorio),
            };
        }

        /// <summary>
        /// If entity is not the object given to the constructor, the flag-dependent rules still use
        /// the constructor argument's Atividade.
        /// </summary>
        public ValidationResult Validate(AtividadeLancamentoViewModel entity)
        {
            return _rules.ValidateAll(entity);
        }
    }
}
