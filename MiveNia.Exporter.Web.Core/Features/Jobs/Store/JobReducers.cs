/*
 * Updates JobState as the job list is requested, delivered or fails, and records which integration
 * the list belongs to.
 */
using Fluxor;

namespace MiveNia.Exporter.Web.Core.Features.Jobs.Store;

public static class JobReducers
{
    /// <summary>
    /// Records the integration when the request starts, before any items arrive.
    /// </summary>
    [ReducerMethod]
    public static JobState OnListJobs(JobState state, ListJobsAction action) =>
        state with { Loading = true, IntegrationId = action.IntegrationId };

    [ReducerMethod]
    public static JobState OnListJobsSuccess(JobState state, ListJobsSuccessAction action) =>
        state with { Initialized = true, Loading = false, Items = action.Items.ToList() };

    /// <summary>
    /// Empties Items so jobs from an earlier integration or company are not shown. Initialized is
    /// left unchanged.
    /// </summary>
    [ReducerMethod]
    public static JobState OnListJobsFailure(JobState state, ListJobsFailureAction action) =>
        state with { Loading = false, Items = new(), Exception = action.Exception, Message = action.Message };
}
