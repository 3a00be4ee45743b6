using FENLEVIA.App.Specifications;

namespace FENLEVIA.App.Validation
{
    /// <summary>
    /// Rule that holds while its specification is satisfied by the entity; Message describes the
    /// failure.
    /// </summary>
    public class ValidationRule<TEntity> : IValidationRule<TEntity>
    {
        private readonly ISpecification<TEntity> _expression;

        /// <summary>
        /// propertyName only names the property the rule is about; the rule itself does not read
        /// it.
        /// </summary>
        public ValidationRule(ISpecification<TEntity> expression, string message, string propertyName = null)
        {
            _expression = expression;
            Message = message;
        }

        public string Message { get; }

        public bool Validate(TEntity entity)
        {
            return _expression.IsSatisfiedBy(entity);
        }
    }
}
