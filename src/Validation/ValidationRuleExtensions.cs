using System.Collections.Generic;

namespace FENLEVIA.App.Validation
{
    public static class ValidationRuleExtensions
    {
        /// <summary>
        /// Checks every rule against entity, not only up to the first failure, and collects the
        /// messages of the failing rules in list order. No failure gives a valid result.
        /// </summary>
        public static ValidationResult ValidateAll<TEntity>(this IEnumerable<IValidationRule<TEntity>> rules, TEntity entity)
        {
            var result = new ValidationResult();

            foreach (var rule in rules)
            {
                if (!rule.Validate(entity))
                    result.Errors.Add(rule.Message);
            }

            return result;
        }
    }
}
