/*
 * During service discovery, registers the named HTTP client that the ingress client factory asks
 * for, and registers the factory itself as a singleton.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Discovery;
using MiveNia.Exporter.AnalyticsCloud.EventExport.Clients;
using MiveNia.Exporter.Core.Http;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport
{
    /// <summary>
    /// Registers the event ingress client factory and its named HTTP client.
    /// </summary>
    public class EventExportServiceBootstrapper : IServiceDiscoveryBootstrapper
    {
        public void ConfigureServices(IServiceCollection services)
        {
            services.ConfigureHttpClient(EventIngressClientFactory.HttpClientName, 3, 3);
            // A singleton works here because Create reads the options monitor's current value on
            // each call.
            services.AddSingleton<IEventIngressClientFactory, EventIngressClientFactory>();
        }
    }
}
