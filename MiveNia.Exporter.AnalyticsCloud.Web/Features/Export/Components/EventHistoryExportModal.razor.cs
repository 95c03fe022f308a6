/*
 * Code-behind for a modal that collects an export start date and hands it to the Fluxor store;
 * confirming dispatches the export and closes immediately without awaiting the result.
 */
using Fluxor;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Models;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Store;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Components;

public partial class EventHistoryExportModal
{
    [Inject] private IDispatcher Dispatcher { get; set; } = null!;

    private EventHistory _model = null!;

    private bool _show;

    private void ExportEventHistory()
    {
        Dispatcher.Dispatch(new ExportEventHistoryAction(_model));

        Close();
    }

    private void Close() => _show = false;

    public void Show()
    {
        // A fresh model each time resets the start date to its default instead of keeping the last
        // entry.
        _model = new EventHistory();

        _show = true;
        // Needed because a parent calls Show directly, which does not trigger a re-render on its
        // own.
        StateHasChanged();
    }
}
