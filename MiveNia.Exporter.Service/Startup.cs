using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics.HealthChecks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Discovery;
using MiveNia.Exporter.AnalyticsCloud;
using MiveNia.Exporter.Bridge;
using MiveNia.Exporter.Core;
using MiveNia.Exporter.Core.Utilities;

namespace MiveNia.Exporter.Service;

/// <summary>
/// Runs the service bootstrappers and maps the gRPC-Web services, the health report and the
/// admin UI.
/// </summary>
public class Startup
{
    public void ConfigureServices(IServiceCollection services)
    {
        services.BootstrapFrom<CoreServiceBootstrapper>();
        services.BootstrapFrom<BridgeServiceBootstrapper>();
        services.BootstrapFrom<AnalyticsCloudServiceBootstrapper>();
        // Core's own hosted service starts the Quartz scheduler; without it no job runs. Its
        // defaults start it at once, and a stop does not wait for jobs.
        MiveNia.Exporter.Core.Quartz.ServiceCollectionExtensions.AddQuartzHostedService(services);
    }

    public void Configure(IApplicationBuilder app)
    {
        app.UseBlazorFrameworkFiles();
        app.UseStaticFiles();
        app.UseRouting();
        app.UseGrpcWeb();
        app.UseEndpoints(endpoints =>
        {
            endpoints.MapCoreServices();
            endpoints.MapBridgeServices();
            endpoints.MapAnalyticsCloudServices();
            endpoints.MapHealthChecks("/health", new HealthCheckOptions { ResponseWriter = HealthCheckResponseWriter.Write });
            endpoints.MapFallbackToFile("index.html");
        });
    }
}
