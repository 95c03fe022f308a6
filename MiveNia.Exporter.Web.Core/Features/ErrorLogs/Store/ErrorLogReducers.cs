/*
 * Pure reducers for the error log load cycle and search. A load request clears the page and
 * records the query, success fills the page, and failure leaves it empty with the error attached.
 */
using Fluxor;

namespace MiveNia.Exporter.Web.Core.Features.ErrorLogs.Store;

public static class ErrorLogReducers
{
    [ReducerMethod]
    public static ErrorLogState OnPagedLoadErrorLogs(ErrorLogState state, PagedLoadErrorLogsAction action) {
        // TotalSize is left as is, so the previous total stays until the success action replaces
        // it.
        return state with 
        { 
            Initialized = false,
            Loading = true,
            IntegrationId = action.IntegrationId,
            SortColumn = action.SortColumn,
            SortAscending = action.SortAscending,
            PageSize = action.PageSize,
            StartIndex = action.StartIndex,
            CurrentPage = new()
        };
    }

    [ReducerMethod]
    public static ErrorLogState OnListErrorLogsSuccess(ErrorLogState state, PagedLoadErrorLogsSuccessAction action) {
        return state with 
        {
            Initialized = true,
            Loading = false,
            CurrentPage = action.CurrentPage,
            TotalSize = action.TotalSize,
            Exception = null,
            Message = null,
        };
    }

    [ReducerMethod]
    public static ErrorLogState OnListErrorLogsFailure(ErrorLogState state, PagedLoadErrorLogsFailureAction action) {
        // Initialized is left as the load request set it, which is false.
        return state with
        {
            Loading = false,
            Exception = action.Exception,
            Message = action.Message
        };
    }

    [ReducerMethod]    
    public static ErrorLogState OnSetSearchString(ErrorLogState state, SetSearchStringAction action) {
        // Only the search string changes; nothing is reloaded here.
        return state with { SearchString = action.SearchString };
    }
}
