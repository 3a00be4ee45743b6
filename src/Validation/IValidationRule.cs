/*
 * A single check on an entity, paired with a Message string.
 */
namespace FENLEVIA.App.Validation
{
	public interface IValidationRule<TEntity>
	{
		string Message { get; }
		bool Validate(TEntity entity);
	}
}
