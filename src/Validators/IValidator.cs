/*
 * Validates an entity and returns a ValidationResult rather than a bool.
 */
using FENLEVIA.App.Validation;

namespace FENLEVIA.App.Validators
{
	public interface IValidator<TEntity>
	{
		ValidationResult Validate(TEntity entity);
	}
}
