/*
 * Backs a paged, sortable, searchable table of error logs for one integration. Each load records
 * the query in the Fluxor store, fetches the page from the error log client and reports success or
 * failure back to the store. A search, or a company selection dispatched elsewhere, makes the
 * table fetch its data again.
 */
using Fluxor;
using Fluxor.Blazor.Web.Components;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
using MiveNia.Exporter.Web.Core.Features.ErrorLogs.Clients;
using MiveNia.Exporter.Web.Core.Features.ErrorLogs.Models;
using MiveNia.Exporter.Web.Core.Features.ErrorLogs.Store;

namespace MiveNia.Exporter.Web.Core.Features.ErrorLogs.Components;

public partial class ErrorLogGrid : FluxorComponent
{
    [Parameter]
    public string IntegrationId { get; set; } = string.Empty;

    [Inject]
    private IState<ErrorLogState> ErrorLogState { get; set; }

    [Inject]
    private IDispatcher Dispatcher { get; set; }

    [Inject]
    private IActionSubscriber ActionSubscriber { get; set; }

    [Inject]
    private IErrorLogClient ErrorLogClient { get; set; }

    private MudTable<ErrorLog> _table;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Subscribing only on the first render keeps one subscription per component instance.
        if (firstRender == false)
            return;

        ActionSubscriber.SubscribeToAction<SelectCompanyAction>(this, action =>
        {
            TriggerReloadErrorLogs();
        });

        await Task.CompletedTask
            .ConfigureAwait(false);
    }

    private void TriggerReloadErrorLogs()
    {
        _table.ReloadServerData();
    }

    /// <summary>
    /// Turns the table's page, size and sort into a query and always returns a page, which is empty
    /// if the fetch failed or was cancelled.
    /// </summary>
    private async Task<TableData<ErrorLog>> LoadErrorLogsAsync(TableState tableState, CancellationToken cancellationToken)
    {
        (string sort, bool ascending) = tableState.SortDirection switch
        {
            SortDirection.Ascending => (column: tableState.SortLabel!, ascending: true),
            SortDirection.Descending => (column: tableState.SortLabel!, ascending: false),
            _ => (column: string.Empty, ascending: false)
        };

        int pageSize = tableState.PageSize;
        // The start index is one-based: page 2 with page size 10 gives 2 * 10 + 1 = 21.
        int startIndex = tableState.Page * tableState.PageSize + 1;

        List<ErrorLog> currentPage = new();
        // Falls back to the stored total, so a failed or cancelled fetch keeps the previous item
        // count.
        int totalSize = ErrorLogState.Value.TotalSize;

        // Dispatched first so the store shows loading and holds the query; the search string is
        // read from state instead.
        Dispatcher
            .Dispatch(new PagedLoadErrorLogsAction(
                IntegrationId,
                sort,
                ascending,
                pageSize,
                startIndex));

        try
        {
            (IEnumerable<ErrorLog> currentPageItems, int totalSizeValue) = await ErrorLogClient.ListErrorLogsAsync(
                IntegrationId,
                ErrorLogState.Value.SearchString,
                sort,
                ascending,
                pageSize,
                startIndex,
                cancellationToken)
                .ConfigureAwait(false);
            
            currentPage = currentPageItems.ToList();
            totalSize = totalSizeValue;

            Dispatcher.Dispatch(new PagedLoadErrorLogsSuccessAction(
                currentPage,
                totalSize));
        }
        catch (OperationCanceledException)
        {
            // Operation canceled
        }
        catch (Exception ex)
        {
            Dispatcher.Dispatch(new PagedLoadErrorLogsFailureAction()
            {
                Exception = ex,
                Message = "Failed to load error logs."
            });
        }

        return new TableData<ErrorLog>
        {
            Items = currentPage,
            TotalItems = totalSize
        };
    }

    /// <summary>
    /// The search string is stored before the reload because the load reads it from state.
    /// </summary>
    private void OnSearch(string searchString)
    {
        Dispatcher
            .Dispatch(new SetSearchStringAction(
                searchString));
        
        TriggerReloadErrorLogs();
    }
}
