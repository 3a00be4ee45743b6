using System.Collections.Generic;

namespace FENLEVIA.App.Validation
{
    /// <summary>
    /// Outcome of a validation: the messages of the rules that failed, in the order the rules were
    /// checked. Derived results (CommandResult) set Errors in their constructor.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult()
        {
            Errors = new List<string>();
        }

        public List<string> Errors { get; protected set; }

        /// <summary>
        /// True when no error was recorded.
        /// </summary>
        public bool IsValid => Errors.Count == 0;
    }
}
