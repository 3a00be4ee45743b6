/*
 * Tests whether one entity meets a rule, returning a bool.
 */
using System.Linq.Expressions;

namespace FENLEVIA.App.Specifications
{
    public interface ISpecification<TEntity>
    {
        bool IsSatisfiedBy(TEntity entity);
    }
}
