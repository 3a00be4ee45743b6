using System;

namespace FENLEVIA.App.Specifications
{
    /// <summary>
    /// Specification given as a delegate. A plain Func rather than an Expression, because some
    /// rules are written as statement lambdas.
    /// </summary>
    public class ExpressionSpecification<TEntity> : ISpecification<TEntity>
    {
        private readonly Func<TEntity, bool> _expression;

        public ExpressionSpecification(Func<TEntity, bool> expression)
        {
            _expression = expression;
        }

        public bool IsSatisfiedBy(TEntity entity)
        {
            return _expression(entity);
        }
    }
}
