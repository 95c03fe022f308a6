/*
 * Fluxor effect that runs the export when ExportEventHistoryAction is dispatched. Any exception
 * becomes a failure action carrying it and a fixed message; success dispatches nothing.
 */
using Fluxor;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Clients;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Store;

public class EventHistoryExportEffects
{
    private readonly IEventHistoryExportClient _eventHistoryClient;

    public EventHistoryExportEffects(IEventHistoryExportClient eventHistoryClient)
    {
        _eventHistoryClient = eventHistoryClient;
    }

    [EffectMethod]
    public async Task ExportEventHistory(ExportEventHistoryAction action, IDispatcher dispatcher)
    {
        try
        {
            // No cancellation token is passed, so the call runs until the server responds or
            // fails.
            await _eventHistoryClient.ExportEventHistoryAsync(action.EventHistory).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            dispatcher.Dispatch(new ExportEventHistoryFailureAction
            {
                Exception = e,
                Message = "Unable to export event history."
            });
        }
    }
}
