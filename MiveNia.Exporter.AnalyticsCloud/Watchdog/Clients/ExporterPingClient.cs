/*
 * Typed HTTP client for the Analytics Cloud exporter ping endpoint, built on the shared client
 * base together with the company's options.
 */
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.AnalyticsCloud.Clients;
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Configuration;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.AnalyticsCloud.Watchdog.Clients
{
    public class ExporterPingClient : AnalyticsCloudClient, IExporterPingClient
    {
        private const string _path = "api/exporter/ping/";

        public ExporterPingClient(HttpClient httpClient, ILogger<AnalyticsCloudClient> logger, AnalyticsCloudOptions options) : base(httpClient, logger, options)
        {
        }

        public virtual async Task<string> Ping(ExporterPingRequest request, CancellationToken cancellationToken = default)
        {
            // Posts to the relative path and returns the reply as a string; the message handler's
            // dry-run reply, a JSON-encoded string, fits this type.
            return await Post<string>(_path, request, cancellationToken).ConfigureAwait(false);
        }
    }
}
