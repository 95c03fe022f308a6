using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Discovery;
using MiveNia.Exporter.AnalyticsCloud.SystemSync.Clients;
using MiveNia.Exporter.Core.Http;

namespace MiveNia.Exporter.AnalyticsCloud.SystemSync
{
    /// <summary>
    /// Registers the table sync client; it takes the job scope's AnalyticsCloudOptions. The sync
    /// jobs themselves are built by the company-scoped Quartz job factory.
    /// </summary>
    public class SystemSyncServiceBootstrapper : IServiceDiscoveryBootstrapper
    {
        public void ConfigureServices(IServiceCollection services)
        {
            services.ConfigureHttpClient<ISystemSyncClient, SystemSyncClient>("analytics-cloud-system-sync", 3, 3);
        }
    }
}
