namespace MiveNia.Exporter.Web.Core.Features.CompanySelection.Models;

/// <summary>
/// Order matters: NotReady is the default value for any unset field.
/// </summary>
public enum StatusCode
{
    NotReady,
    Ok,
    MigrationError,
    Unlicensed,
    NotAuthenticated,
    Unauthorized,
    SchedulerError,
    /// <summary>
    /// UI only (no twin in the server's enum): no connection for this company or integration.
    /// </summary>
    NoConnection,
    /// <summary>
    /// UI only (no twin in the server's enum): the integration is in conflict.
    /// </summary>
    Conflicted,
}
