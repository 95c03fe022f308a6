/*
 * Sits in the ping client's HTTP pipeline: it logs each request body at debug level and, for
 * dry-run hosts, answers locally instead of sending the request on.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.AnalyticsCloud.Watchdog.Clients
{
    public class ExporterPingClientMessageHandler : DelegatingHandler
    {
        private readonly ILogger<ExporterPingClientMessageHandler> _logger;

        public ExporterPingClientMessageHandler(ILogger<ExporterPingClientMessageHandler> logger)
        {
            _logger = logger;
        }

        protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.Content is not null)
            {
                _logger.LogDebug(await request.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false));
            }

            // The match is a case-insensitive substring test on the host, so "api.DryRun.com" also
            // short-circuits; the canned reply is status 200 with the JSON string "pong".
            if (request.RequestUri.Host.Contains("dryrun.com", StringComparison.OrdinalIgnoreCase))
            {
                return new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new StringContent(JsonSerializer.Serialize("pong"))
                };
            }
            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
