/*
 * Contract for sending an event-history export, which the store effects depend on instead of the
 * gRPC client.
 */
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Models;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Clients;

public interface IEventHistoryExportClient
{
    Task ExportEventHistoryAsync(EventHistory eventHistory, CancellationToken cancellationToken = default);
}
