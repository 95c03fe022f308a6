namespace MiveNia.Exporter.Web.Core.Features.Jobs.Models;

/// <summary>
/// One scheduled job (one row per trigger), built by AutoMapper from the protobuf Job.
/// </summary>
public class Job
{
    public string Group { get; set; }
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public DateTimeOffset? NextFireTime { get; set; }
    public DateTimeOffset? PreviousFireTime { get; set; }

    /// <summary>
    /// The Quartz trigger state name: Normal, Paused, Complete, Error, Blocked or None.
    /// </summary>
    public string Status { get; set; }
}
