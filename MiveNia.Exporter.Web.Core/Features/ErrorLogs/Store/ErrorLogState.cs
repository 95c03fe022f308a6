/*
 * Immutable record describing an error-log listing for one integration: its search text, sort
 * column and direction, paging window, the loaded page of entries and a total size.
 */
using System.Collections.Generic;
using MiveNia.Exporter.Web.Core.Features.ErrorLogs.Models;
using MiveNia.Exporter.Web.Core.Store;

namespace MiveNia.Exporter.Web.Core.Features.ErrorLogs.Store
{
    /// <summary>
    /// Properties can only be set at creation, so a changed state is a new instance, for example
    /// made with a with-expression.
    /// </summary>
    public record ErrorLogState : BaseState
    {
        public string IntegrationId { get; init; }
        public string SearchString { get; init; }
        public string SortColumn { get; init; }
        public bool SortAscending { get; init; }
        public int PageSize { get; init; }
        public int StartIndex { get; init; }
        public List<ErrorLog> CurrentPage { get; init; }
        public int TotalSize { get; init; }
    }
}
