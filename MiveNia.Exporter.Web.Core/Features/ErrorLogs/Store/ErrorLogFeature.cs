/*
 * Registers the error log state slice under the name "ErrorLogs" and starts it empty: not loaded,
 * no search or sort, page size 10, start index 0 and no items.
 */
using Fluxor;
using MiveNia.Exporter.Web.Core.Features.ErrorLogs.Models;

namespace MiveNia.Exporter.Web.Core.Features.ErrorLogs.Store;

public class ErrorLogFeature : Feature<ErrorLogState>
{
    public override string GetName() => nameof(ErrorLogs);

    protected override ErrorLogState GetInitialState() => new()
    {
        Initialized = false,
        Loading = false,
        Exception = null,
        Message = string.Empty,
        IntegrationId = string.Empty,
        SearchString = string.Empty,
        SortColumn = string.Empty,
        SortAscending = false,
        PageSize = 10,
        StartIndex = 0,
        CurrentPage = new List<ErrorLog>(),
        TotalSize = 0
    };
}
