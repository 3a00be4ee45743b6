/*
 * Checks an activity-entry view model for a culture-medium preparation against a fixed list of
 * rules built once in the constructor. Each rule pairs a condition with a Portuguese message. A
 * condition is either a lambda specification over the whole model or an assertion on one property.
 * Some conditions read flags from the activity passed to the constructor, so each validator
 * instance is tied to that activity's settings. Validate hands the whole list to ValidateAll,
 * which produces the ValidationResult.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Specifications;
using FENLEVIA.App.Specifications.Assertions;
using FENLEVIA.App.Validation;
using FENLEVIA.App.Validators;
using System.Collections.Generic;
using System.Linq;

namespace FENLEVIA.App.Services.Validators
{
    /// <summary>
    /// The rules fall into groups. No production lots may be selected, and the header fields are
    /// required. Location, staff and target rules depend on flags. Time-order rules follow, then
    /// product rules for filled containers and culture medium.
    /// </summary>
    public class PreparacaoMeioCulturaValidator : IValidator<AtividadeLancamentoViewModel>
    {
        /// <summary>
        /// Assigned only in the constructor and only read by Validate, so every call evaluates the
        /// same rules in the same order.
        /// </summary>
        private readonly List<IValidationRule<AtividadeLancamentoViewModel>> _rules;

        /// <summary>
        /// The InformarLocalizacao, PermiteSemFuncionario and InformarAlvo flags are read from
        /// atividade.Atividade when a rule runs, not from the entity given to Validate; every other
        /// field comes from that entity. When PermiteSemFuncionario is true, the staff rule passes
        /// for any number of selected employees, since a count is never below zero; when it is
        /// false, at least one must be selected. When InformarAlvo is false, the target rule
        /// requires IdAlvo to be null, so a supplied target also fails.
        /// </summary>
        public PreparacaoMeioCulturaValidator(AtividadeLancamentoViewModel atividade, ILoteLocalizacaoService loteLocalizacaoService)
        {
            // Time rules accept equal times, so 08:00 to 08:00 passes and 09:00 to 08:00 fails.
            // The per-employee and per-Mef checks look only at selected rows and pass when none is
            // selected. Product rules also look only at selected products. One filled container
            // with Quantidade 0 passes the presence rule but fails the quantity rule. Zero
            // SubstratoComposto products fail both culture-medium rules, while two fail only the
            // exactly-one rule, so each case gets its own message. An empty location id fails like
            // a missing one through string.IsNullOrEmpty.
            _rules = new List<IValidationRule<AtividadeLancamentoViewModel>>
            {
                new ValidationRule<AtividadeLancamentoViewModel>(
                            expression: new ExpressionSpecification<AtividadeLancamentoViewModel>(i => !i.AtividadeLancamentoLotes.Any(j => j.IsSelected)),
                            message: "Obrigatório não selecionar lotes de produção para esta atividade"
                            ),

                new AssertionRule<AtividadeLancamentoViewModel, int?>(
                            subject: i => i.Empresa,
                            assertion: new NotNullAssertion<int?>(),
                            message: "Empresa é obrigatório"),

                new AssertionRule<AtividadeLancamentoViewModel, int?>(
                            subject: i => i.IdAtividade,
                            assertion: new NotNullAssertion<int?>(),
                            message: "Atividade é obrigatório"),

                new AssertionRule<AtividadeLancamentoViewModel, System.DateTime>(
                            subject: i => i.DataInicial,
                            assertion: new NotNullAssertion<System.DateTime>(),
                            message: "Data é obrigatório"),

                new AssertionRule<AtividadeLancamentoViewModel, System.TimeSpan>(
                            subject: i => i.HoraInicial,
                            assertion: new NotNullAssertion<System.TimeSpan>(),
                            message: "Hora Inicial é obrigatório"),

                new AssertionRule<AtividadeLancamentoViewModel, System.TimeSpan>(
                            subject: i => i.HoraFinal,
                            assertion: new NotNullAssertion<System.TimeSpan>(),
                            message: "Hora Final é obrigatório"),

                new ValidationRule<AtividadeLancamentoViewModel>(
                            expression: new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.InformarLocalizacao ? !string.IsNullOrEmpty(i.AtividadeLancamentoLocalizacao.IdLocalizacao) : true),
                            message: "Necessário informar localização para a lançamento de atividade"
                            ),

                new ValidationRule<AtividadeLancamentoViewModel>(
                            expression: new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.PermiteSemFuncionario ? i.AtividadeLancamentoFuncionarios.Count(j => j.IsSelected) >= 0 : i.AtividadeLancamentoFuncionarios.Any(j => j.IsSelected)),
                            message: "Necessário informar funcionários para a lançamento de atividade"
                            ),

                new ValidationRule<AtividadeLancamentoViewModel>(
                            expression: new ExpressionSpecification<AtividadeLancamentoViewModel>(i => atividade.Atividade.InformarAlvo ? i.IdAlvo != null : i.IdAlvo == null),
                            message: "Necessário informar alvo para o lançamento de atividade"
                            ),

                new ValidationRule<AtividadeLancamentoViewModel>(
                            expression: new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.HoraFinal >= i.HoraInicial),
                            message: "O horário final do lançamento da atividade deve ser maior que o horário inicial"
                            ),

                new ValidationRule<AtividadeLancamentoViewModel>(
                            expression: new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoFuncionarios.Any(j => j.IsSelected) ? i.AtividadeLancamentoFuncionarios.Where(j => j.IsSelected).All(p => p.HoraFinal >= p.HoraInicial) : true),
                            message: "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"
                            ),

                new ValidationRule<AtividadeLancamentoViewModel>(
                            expression: new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoMefs.Any(j => j.IsSelected) ? i.AtividadeLancamentoMefs.Where(j => j.IsSelected).All(p => p.HoraFinal >= p.HoraInicial) : true),
                            message: "O horário final do funcionario do lançamento da atividade deve ser maior que o horário inicial"
                            ),

                new ValidationRule<AtividadeLancamentoViewModel>(
                            expression: new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoProdutos.Where(j => j.IsSelected).Any(p => p.Produto.TipoNovo == TipoProduto.RecipientePreenchido)),
                            message: "Obrigatório informar Recipiente preenchido"
                            ),

                new ValidationRule<AtividadeLancamentoViewModel>(
                            expression: new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoProdutos.Where(j => j.IsSelected).Any(p => p.Produto.TipoNovo == TipoProduto.RecipientePreenchido && p.Quantidade > 0)),
                            message: "Obrigatório informar quantidade para pelo menos um Recipiente preenchido"
                            ),

                new ValidationRule<AtividadeLancamentoViewModel>(
                            expression: new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoProdutos.Where(j => j.IsSelected).Any(p => p.Produto.TipoNovo == TipoProduto.SubstratoComposto)),
                            message: "Obrigatório informar Meio de Cultura"
                            ),

                new ValidationRule<AtividadeLancamentoViewModel>(
                            expression: new ExpressionSpecification<AtividadeLancamentoViewModel>(i => i.AtividadeLancamentoProdutos.Where(j => j.IsSelected).Count(p => p.Produto.TipoNovo == TipoProduto.SubstratoComposto) == 1),
                            message: "Obrigatório informar apenas um Meio de Cultura"
                            ),
            };
        }

        /// <summary>
        /// The result depends only on the stored rules and this entity, so adding, removing or
        /// reordering a rule in the constructor changes what is returned.
        /// </summary>
        public ValidationResult Validate(AtividadeLancamentoViewModel entity)
        {
            return _rules.ValidateAll(entity);
        }
    }
}
