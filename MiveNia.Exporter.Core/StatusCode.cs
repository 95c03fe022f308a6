/*
 * Initialization results shared by company and integration initializers, with NotReady as the
 * default value.
 */
namespace MiveNia.Exporter.Core
{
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
}
