namespace FENLEVIA.App.Specifications.Assertions
{
    /// <summary>
    /// Satisfied by any value that is not null. A value of a non-nullable type (DateTime,
    /// TimeSpan) is never null, so it always passes.
    /// </summary>
    public class NotNullAssertion<T> : ISpecification<T>
    {
        public bool IsSatisfiedBy(T value)
        {
            return value != null;
        }
    }
}
