using MiveNia.Exporter.Web.Core.Features.ErrorLogs.Models;
using MiveNia.Exporter.Web.Core.Store;

namespace MiveNia.Exporter.Web.Core.Features.ErrorLogs.Store;

/// <summary>
/// Dispatched by the grid before it asks the client for a page.
/// </summary>
public record PagedLoadErrorLogsAction(string IntegrationId, string SortColumn, bool SortAscending, int PageSize, int StartIndex);

public record PagedLoadErrorLogsSuccessAction(List<ErrorLog> CurrentPage, int TotalSize);

public record PagedLoadErrorLogsFailureAction : FailureAction;

public record SetSearchStringAction(string SearchString);
