using MiveNia.Exporter.Web.Core.Features.Jobs.Models;

namespace MiveNia.Exporter.Web.Core.Features.Jobs.Clients;

/// <summary>
/// Job operations for one integration's scheduled jobs.
/// </summary>
public interface IJobClient
{
    /// <summary>
    /// Lists a batch of jobs for a given integration ID.
    /// </summary>
    /// <param name="integrationId">Integration ID</param>
    /// <param name="cancellationToken">Cancellation token</param>
    public Task<IEnumerable<Job>> ListJobsAsync(
        string integrationId,
        CancellationToken cancellationToken = default
    );

    /// <summary>
    /// Pauses a job.
    /// </summary>
    /// <param name="name">Job name</param>
    /// <param name="group">Job group</param>
    /// <param name="cancellationToken">Cancellation token</param>
    public Task PauseJobAsync(
        string name,
        string group,
        CancellationToken cancellationToken = default
    );

    /// <summary>
    /// Resumes a job.
    /// </summary>
    /// <param name="name">Job name</param>
    /// <param name="group">Job group</param>
    /// <param name="cancellationToken">Cancellation token</param>
    public Task ResumeJobAsync(
        string name,
        string group,
        CancellationToken cancellationToken = default
    );
}
