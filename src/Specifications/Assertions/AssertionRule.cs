using System;
using FENLEVIA.App.Validation;

namespace FENLEVIA.App.Specifications.Assertions
{
    /// <summary>
    /// Rule that reads one value from the entity (the subject) and holds while the assertion is
    /// satisfied by that value.
    /// </summary>
    public class AssertionRule<TEntity, TProperty> : IValidationRule<TEntity>
    {
        private readonly Func<TEntity, TProperty> _subject;
        private readonly ISpecification<TProperty> _assertion;

        /// <summary>
        /// propertyName only names the property the rule is about; the rule itself does not read
        /// it.
        /// </summary>
        public AssertionRule(Func<TEntity, TProperty> subject, ISpecification<TProperty> assertion, string message, string propertyName = null)
        {
            _subject = subject;
            _assertion = assertion;
            Message = message;
        }

        public string Message { get; }

        public bool Validate(TEntity entity)
        {
            return _assertion.IsSatisfiedBy(_subject(entity));
        }
    }
}
