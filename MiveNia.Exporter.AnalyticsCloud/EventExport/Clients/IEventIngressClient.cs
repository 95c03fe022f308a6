using MiveNia.Exporter.AnalyticsCloud.Clients.Models;
using MiveNia.Exporter.AnalyticsCloud.EventExport.Clients.Models;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Clients
{
    /// <summary>
    /// Posts workflow events to the Analytics Cloud ingress API. An HTTP error with a reply body is
    /// thrown as HttpRequestException of IngressResponse.
    /// </summary>
    public interface IEventIngressClient
    {
        Task<IngressResponse> PostEvents<T>(List<Event<T>> events, CancellationToken cancellationToken = default);
    }
}
