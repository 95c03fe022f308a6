/*
 * Holds the job list shared by the job grid and registers it with Fluxor under the name "Jobs".
 * The initial state has an empty list and empty strings.
 */
using Fluxor;
using MiveNia.Exporter.Web.Core.Features.Jobs.Models;
using MiveNia.Exporter.Web.Core.Store;

namespace MiveNia.Exporter.Web.Core.Features.Jobs.Store;

/// <summary>
/// The jobs of the integration last listed.
/// </summary>
public record JobState : CollectionState<Job>
{
    /// <summary>
    /// The integration whose jobs Items holds, as set by OnListJobs.
    /// </summary>
    public string IntegrationId { get; init; }
}

public class JobFeature : Feature<JobState>
{
    public override string GetName() => "Jobs";

    /// <summary>
    /// Message and IntegrationId start as empty strings rather than null.
    /// </summary>
    protected override JobState GetInitialState() => new()
    {
        Initialized = false,
        Loading = false,
        Exception = null,
        Message = string.Empty,
        IntegrationId = string.Empty,
        Items = new()
    };
}
