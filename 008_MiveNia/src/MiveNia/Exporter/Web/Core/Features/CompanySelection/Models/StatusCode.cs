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
}
