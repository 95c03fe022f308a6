using Microsoft.Extensions.Logging;
using MiveNia.Exporter.AnalyticsCloud.Clients;
using MiveNia.Exporter.AnalyticsCloud.Clients.Models;
using MiveNia.Exporter.AnalyticsCloud.EventExport.Clients.Models;
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Configuration;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Clients
{
    /// <summary>
    /// Posts workflow events to the ingress API with the company's Analytics Cloud credentials.
    /// </summary>
    public class EventIngressClient : AnalyticsCloudClient, IEventIngressClient
    {
        private const string _path = "api/exporter/events/";

        public EventIngressClient(HttpClient httpClient, ILogger<AnalyticsCloudClient> logger, AnalyticsCloudOptions options) : base(httpClient, logger, options)
        {
        }

        /// <summary>
        /// The whole list is one request: it is accepted or rejected as a batch.
        /// </summary>
        public Task<IngressResponse> PostEvents<T>(List<Event<T>> events, CancellationToken cancellationToken = default)
        {
            return Post<IngressResponse>(_path, events, cancellationToken);
        }
    }
}
