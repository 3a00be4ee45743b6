/*
 * Pairs an operation's outcome value with a list of error messages. Every constructor chains into
 * the two-argument one, and the implicit conversion turns a bare entity into a result with an
 * empty error list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLEVIA.App.Validation;

namespace FENLEVIA.App.Models
{
    public class CommandResult<TEntity> : ValidationResult
    {
        public CommandResult() : this(default(TEntity))
        { }

        /// <summary>
        /// The delegate runs immediately during construction, and its return value becomes the
        /// result.
        /// </summary>
        public CommandResult(Func<TEntity> func) : this(func.Invoke())
        { }

        public CommandResult(TEntity result) : this(result, new List<string>())
        { }

        public CommandResult(params string[] errors) : this(errors.ToList())
        { }

        public CommandResult(List<string> errors) : this(default(TEntity), errors)
        { }

        public CommandResult(TEntity result, List<string> errors)
        {
            // A null array passed to the params constructor fails earlier, inside ToList, before
            // this check is reached.
            if (errors == null)
                throw new ArgumentNullException(nameof(errors));

            Result = result;
            Errors = errors;
        }

        public TEntity Result { get; }

        /// <summary>
        /// Conversão implícita de uma entidade para um Command Result
        /// </summary>
        /// <param name="entity"></param>
        public static implicit operator CommandResult<TEntity>(TEntity entity) => new CommandResult<TEntity>(entity);
    }
}
