using MiveNia.Exporter.Web.Core.Features.ErrorLogs.Models;

namespace MiveNia.Exporter.Web.Core.Features.ErrorLogs.Clients;

/// <summary>
/// Client for managing error logs.
/// </summary>
public interface IErrorLogClient
{
    /// <summary>
    /// Lists error logs for a given integration.
    /// </summary>
    /// <param name="integrationId">Integration ID</param>
    /// <param name="searchString">Search string</param>
    /// <param name="sortColumn">Sort column</param>
    /// <param name="sortAscending">Sort direction</param>
    /// <param name="pageSize">Page size</param>
    /// <param name="startIndex">Starting index</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>Error logs and the total number of error logs</returns>
    public Task<(IEnumerable<ErrorLog> errorLogs, int totalItems)> ListErrorLogsAsync(
        string integrationId,
        string searchString,
        string sortColumn,
        bool sortAscending,
        int pageSize,
        int startIndex,
        CancellationToken cancellationToken = default
    );
}
