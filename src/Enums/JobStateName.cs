/*
 * Job states with implicit values 0 through 4 in declared order.
 */
namespace FENLEVIA.App.Enums
{
    public enum JobStateName
    {
        Enqueued, Failed, Processing, Scheduled, Succeeded
    }
}
