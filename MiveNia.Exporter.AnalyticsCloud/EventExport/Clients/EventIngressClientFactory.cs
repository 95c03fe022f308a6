using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MiveNia.Exporter.AnalyticsCloud.Clients;
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Configuration;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Clients
{
    /// <summary>
    /// Builds ingress clients outside a company scope, such as for the initializer's probe.
    /// </summary>
    public class EventIngressClientFactory : IEventIngressClientFactory
    {
        /// <summary>
        /// The named HTTP client registered by EventExportServiceBootstrapper.
        /// </summary>
        public const string HttpClientName = "analytics-cloud";

        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILoggerFactory _loggerFactory;
        private readonly IOptionsMonitor<AnalyticsCloudOptionsDictionary> _options;

        public EventIngressClientFactory(IHttpClientFactory httpClientFactory, ILoggerFactory loggerFactory, IOptionsMonitor<AnalyticsCloudOptionsDictionary> options)
        {
            _httpClientFactory = httpClientFactory;
            _loggerFactory = loggerFactory;
            _options = options;
        }

        /// <summary>
        /// Reads the company's current options, so a client made after a save uses the new values.
        /// </summary>
        public IEventIngressClient Create(string companyName)
        {
            return new EventIngressClient(
                _httpClientFactory.CreateClient(HttpClientName),
                _loggerFactory.CreateLogger<AnalyticsCloudClient>(),
                _options.CurrentValue[companyName]);
        }
    }
}
