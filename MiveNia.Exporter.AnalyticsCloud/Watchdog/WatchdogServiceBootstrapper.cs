/*
 * Registers the watchdog's ping client as a named, typed HTTP client whose pipeline includes the
 * logging and dry-run handler.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Discovery;
using MiveNia.Exporter.AnalyticsCloud.Watchdog.Clients;
using MiveNia.Exporter.Core.Http;

namespace MiveNia.Exporter.AnalyticsCloud.Watchdog
{
    public class WatchdogServiceBootstrapper : IServiceDiscoveryBootstrapper
    {
        public void ConfigureServices(IServiceCollection services)
        {
            // Transient, because each HTTP client pipeline needs its own delegating handler
            // instance.
            services.AddTransient<ExporterPingClientMessageHandler>();
            services.ConfigureHttpClient<IExporterPingClient, ExporterPingClient>("analytics-cloud-exporter-ping", 3, 3)
                .AddHttpMessageHandler((z) => z.GetRequiredService<ExporterPingClientMessageHandler>());
        }
    }
}
