/*
 * Describes a job's queue placement and failure details. Every field, including the two
 * timestamps, is kept as unparsed text.
 */
namespace FENLEVIA.App.Models.Data
{
    public class JobQueue
    {
        public string EnqueuedAt { get; set; }

        public string Queue { get; set; }

        public string FailedAt { get; set; }

        public string ExceptionType { get; set; }

        public string ExceptionMessage { get; set; }

        public string ExceptionDetails { get; set; }
    }
}
