/*
 * Turns job actions into client calls and dispatches the outcome. A list call ends in either a
 * success or a failure action. Pause and resume dispatch a failure action only when the call
 * throws, and in both cases then dispatch ListJobsAction. That reload starts ListJobs again, so
 * the grid always refreshes from the server.
 */
using Fluxor;
using MiveNia.Exporter.Web.Core.Features.Jobs.Clients;

namespace MiveNia.Exporter.Web.Core.Features.Jobs.Store;

/// <summary>
/// Calls the job client and reports each outcome as a success or failure action.
/// </summary>
public class JobEffects
{
    private readonly IJobClient _jobClient;

    public JobEffects(IJobClient jobClient)
    {
        _jobClient = jobClient;
    }

    [EffectMethod]
    public async Task ListJobs(ListJobsAction action, IDispatcher dispatcher)
    {
        try
        {
            // ConfigureAwait(false) lets the rest of the method run off the original context.
            // Dispatch is still called from there.
            var jobs = await _jobClient.ListJobsAsync(action.IntegrationId).ConfigureAwait(false);

            dispatcher.Dispatch(new ListJobsSuccessAction { Items = jobs });
        }
        catch (Exception ex)
        {
            // Any exception becomes a failure action, so the effect itself never throws.
            dispatcher.Dispatch(new ListJobsFailureAction { Exception = ex, Message = "Failed to load jobs." });
        }
    }

    [EffectMethod]
    public async Task PauseJob(PauseJobAction action, IDispatcher dispatcher)
    {
        try
        {
            // No cancellation token is passed, so the call cannot be cancelled from here.
            await _jobClient.PauseJobAsync(action.Name, action.Group).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            dispatcher.Dispatch(new PauseJobFailureAction { Exception = ex, Message = "Failed to pause job." });
        }

        // Runs after both success and failure. A failed pause therefore dispatches
        // PauseJobFailureAction and then reloads, so the grid shows the job's real state either
        // way.
        dispatcher.Dispatch(new ListJobsAction(action.IntegrationId));
    }

    [EffectMethod]
    public async Task ResumeJob(ResumeJobAction action, IDispatcher dispatcher)
    {
        try
        {
            await _jobClient.ResumeJobAsync(action.Name, action.Group).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            dispatcher.Dispatch(new ResumeJobFailureAction { Exception = ex, Message = "Failed to resume job." });
        }

        // The same reload as PauseJob, after both outcomes.
        dispatcher.Dispatch(new ListJobsAction(action.IntegrationId));
    }
}
