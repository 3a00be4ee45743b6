/*
 * Checks an activity posting before it is accepted: the constructor builds a fixed list of rules
 * once, and Validate runs that list against the model it is given. Most rules read fields of the
 * validated model. The rules that depend on how the activity is set up (lotes, movement, target,
 * input product, location, requisitions, employees) read the settings of the model given to the
 * constructor, so the result depends on both objects. Each rule pairs a check with the Portuguese
 * message reported when it fails.
 */
using System.Collections.Generic;
using System.Linq;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Validation;
using FENLEVIA.App.Specifications;
using FENLEVIA.App.Specifications.Assertions;
using FENLEVIA.App.Validators;

namespace FENLEVIA.App.Services.Validators
{
    /// <summary>
    /// Validator for one posting whose activity settings come from the model given to the
    /// constructor.
    /// </summary>
    public class AtividadeLancamentoValidator : IValidator<AtividadeLancamentoViewModel>
    {
        /// <summary>
        /// Filled only in the constructor. Validate reads it and never changes it.
        /// </summary>
        private readonly List<IValidationRule<AtividadeLancamentoViewModel>> _rules;

        /// <summary>
        /// The atividade argument must have its Atividade set, because the conditional rules
        /// dereference atividade.Atividade when they are evaluated. The input-product rule also
        /// reads atividade.AtividadeLancamentoProdutos.
        /// </summary>
        public AtividadeLancamentoValidator(AtividadeLancamentoViewModel atividade)
        {
            // Several flag rules work in both directions. When InformarAlvo is true, a null IdAlvo
            // fails. When it is false, a filled IdAlvo also fails. The same holds for
            // InformarRequisicao with Requisicoes, and for InformarLotes when any lote is
            // selected. The input-product rule passes when IdInsumo is null or 0. With IdInsumo 5,
            // it needs a selected product whose IdProduto is 5 and whose Quantidade is not zero. A
            // quantity of 2 passes, and a quantity of 0 fails. The hour rules use >=, so 08:00 to
            // 08:00 is accepted. Only selected employees, MEF rows and lotes are checked.
            _rules = new List<IValidationRule<AtividadeLancamentoViewModel>>()
            {
                new AssertionRule<AtividadeLancamentoViewModel, int?>(
                    i => i.Empresa,
                    new NotNullAssertion<int?>(),
                    "Empresa é obrigatório",
                    null),
                new AssertionRule<AtividadeLancamentoViewModel, int?>(
                    i => i.IdAtividade,
                    new NotNullAssertion<int?>(),
                    "Atividade é obrigatório",
                    null),
                 new ValidationRule<AtividadeLancamentoViewModel>(
                  new ExpressionSpecification<AtividadeLancamentoViewModel>(
                  i => i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(l => l.Lote.SituacaoAtividade)),
                    "Situação do lote não permite lançamento de atividade",
                    null),
                new AssertionRule<AtividadeLancamentoViewModel, System.DateTime>(
                    i => i.DataInicial,
                    new NotNullAssertion<System.DateTime>(),
                    "Data é obrigatório",
                    null),
                new AssertionRule<AtividadeLancamentoViewModel, System.TimeSpan>(
                    i => i.HoraInicial,
                    new NotNullAssertion<System.TimeSpan>(),
                    "Hora Inicial é obrigatório",
                    null),
                new AssertionRule<AtividadeLancamentoViewModel, System.TimeSpan>(
                    i => i.HoraFinal,
                    new NotNullAssertion<System.TimeSpan>(),
                    "Hora Final é obrigatório",
                    null),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i => (!atividade.Atividade.PermiteSemFuncionario)
                    ? i.AtividadeLancamentoFuncionarios.Any(j => j.IsSelected)
                    : i.AtividadeLancamentoFuncionarios.Count(j => j.IsSelected ) >= 0),                    
                    "Necessário informar funcionários para o lançamento da atividade",
                    null),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i => (atividade.Atividade.InformarLotes)
                    ? i.AtividadeLancamentoLotes.Any(j => j.IsSelected)
                    : !i.AtividadeLancamentoLotes.Any() || i.AtividadeLancamentoLotes.All(j => !j.IsSelected)),
                    "Necessário informar lotes para o lançamento de atividade",
                    null),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i => (atividade.Atividade.InformarMovimento)
                    ? i.AtividadeLancamentoLotes.Where(j => j.IsSelected).All(p => p.QuantidadeMovimento > (decimal)0)
                    : true),
                    "Necessário informar a quantidade de movimento dos lotes para o lançamento da atividade",
                    null),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i => (atividade.Atividade.InformarAlvo)
                    ? i.IdAlvo.HasValue
                    : !i.IdAlvo.HasValue),
                    "Necessário informar alvo para o lançamento da atividade",
                    null),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i =>  (atividade.Atividade.IdInsumo == null || atividade.Atividade.IdInsumo == 0)
                    ? true
                    : atividade.AtividadeLancamentoProdutos.Any(j => j.IdProduto == atividade.Atividade.IdInsumo 
                        && j.IsSelected 
                        && j.Quantidade != (decimal)0)),
                    "Necessário informar o produto vinculado à atividade",
                    null),
                  new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i => (atividade.Atividade.InformarLocalizacao)
                    ? !string.IsNullOrEmpty(i.AtividadeLancamentoLocalizacao.IdLocalizacao)
                    : true),
                    "Necessário informar localização para o lançamento da atividade",
                    null),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                        i => i.HoraFinal >= i.HoraInicial),
                    "O horário final do lançamento da atividade deve ser maior que o horário inicial",
                    null),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                        i => !i.AtividadeLancamentoFuncionarios.Any(j => j.IsSelected) ? true :
                        i.AtividadeLancamentoFuncionarios.Where(j => j.IsSelected).All(p => p.HoraFinal >= p.HoraInicial)),
                    "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial",
                    null),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                        i => !i.AtividadeLancamentoMefs.Any(j => j.IsSelected) ? true :
                        i.AtividadeLancamentoMefs.Where(j => j.IsSelected).All(p => p.HoraFinal >= p.HoraInicial)),
                    "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial",
                    null),
                new ValidationRule<AtividadeLancamentoViewModel>(
                    new ExpressionSpecification<AtividadeLancamentoViewModel>(
                    i => (atividade.Atividade.InformarRequisicao) 
                         ? i.Requisicoes.Any()
                         : !i.Requisicoes.Any() ),
                    "Necessário informar requisições para o lançamento de atividade",
                    null)
            };
        }

        /// <summary>
        /// Applies the rules built in the constructor to entity. Entity supplies the checked
        /// fields, while the activity settings still come from the constructor argument.
        /// </summary>
        public ValidationResult Validate(AtividadeLancamentoViewModel entity)
        {
            // The ValidateAll extension over the rule list produces the result.
            return _rules.ValidateAll(entity);
        }
    }
}
