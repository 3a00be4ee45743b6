using System;
using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Utilities.Helpers
{
    /// <summary>
    /// Follows the server job of an entry sent online (atividades/lancamentosOnline).
    /// </summary>
    public static class SyncOnline
    {
        /// <summary>
        /// Asks the server once for the job (api/job/checkstatus) and calls the callback of its
        /// state. The first five stand for the states of JobStateName, in the enum's order, and
        /// receive the reason of the job's current state. error receives the message when the
        /// server could not be asked, notFound is called when it answers no job, unknownState
        /// receives a state name that is none of JobStateName, and completed then receives the
        /// state name of every job answered. Any callback may be null.
        /// </summary>
        public static async Task CheckStatus(int idJob,
            Action<string> enqueued,
            Action<string> failed,
            Action<string> processing,
            Action<string> scheduled,
            Action<string> succeeded,
            Action<string> error,
            Action<string> notFound,
            Action<string> unknownState,
            Action<string> completed)
        {
            try
            {
                var result = await Resolver.Resolve<IApiService>().CallApiGet<Job>(Constants.APICacheUrlGetJobStatus, $"?idJob={idJob}");

                if (!result.IsValid)
                {
                    error?.Invoke(result.Errors.FirstOrDefault());
                    return;
                }

                var job = result.Result;

                if (job == null)
                {
                    notFound?.Invoke(null);
                    return;
                }

                // The current state is the one StateId points at; a StateJSON that could not be
                // read leaves only the synthetic failure state, whose reason is then used.
                var reason = (job.State.FirstOrDefault(i => i.Id == job.StateId) ?? job.State.LastOrDefault())?.Reason;

                if (!Enum.TryParse(job.StateName, out JobStateName state))
                {
                    unknownState?.Invoke(job.StateName);
                }
                else
                {
                    switch (state)
                    {
                        case JobStateName.Enqueued:
                            enqueued?.Invoke(reason);
                            break;
                        case JobStateName.Failed:
                            failed?.Invoke(reason);
                            break;
                        case JobStateName.Processing:
                            processing?.Invoke(reason);
                            break;
                        case JobStateName.Scheduled:
                            scheduled?.Invoke(reason);
                            break;
                        case JobStateName.Succeeded:
                            succeeded?.Invoke(reason);
                            break;
                        default:
                            unknownState?.Invoke(job.StateName);
                            break;
                    }
                }

                completed?.Invoke(job.StateName);
            }
            catch (Exception e)
            {
                Crash.Log(e, nameof(SyncOnline), nameof(CheckStatus));
                error?.Invoke(e.Message);
            }
        }
    }
}
