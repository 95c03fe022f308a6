/*
 * Sets up the Analytics Cloud web pages in the WebAssembly host. It registers the AutoMapper
 * profiles found in this assembly, an authorization policy keyed by the integration id, and two
 * gRPC-Web clients, each paired with a transient wrapper that the pages resolve. The host
 * environment is used only for its base address.
 */
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using MiveNia.Exporter.AnalyticsCloud.Protobuf;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Clients;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Clients;
using MiveNia.Exporter.Web.Core;
using MiveNia.Exporter.Web.Core.Auth;

namespace MiveNia.Exporter.AnalyticsCloud.Web;

/// <summary>
/// Registers the Analytics Cloud pages' services.
/// </summary>
public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddAnalyticsCloud(
        this IServiceCollection services,
        IWebAssemblyHostEnvironment hostEnvironment)
    {
        // Scans this assembly, so profiles such as the settings MappingProfile are picked up
        // without being listed here.
        services.AddAutoMapper(typeof(ServiceCollectionExtensions).Assembly);

        // Access requires claim authorized_integration with value "analytics-cloud", the policy
        // name AnalyticsCloudLayout asks for.
        services.AddAuthorizationCore(options =>
        {
            options.AddPolicy(Integration.Id, policy => policy.RequireClaim(ClaimTypes.AuthorizedIntegration, Integration.Id));
        });

        // Both gRPC-Web clients call the app's own base address.
        services.AddGrpcWebClient<AnalyticsCloudSettingsRpcService.AnalyticsCloudSettingsRpcServiceClient>(options => options.Address = new Uri(hostEnvironment.BaseAddress));
        // Transient: every injection gets a new wrapper over the registered gRPC client.
        services.AddTransient<IAnalyticsCloudSettingsClient, AnalyticsCloudSettingsClient>();

        services.AddGrpcWebClient<EventHistoryRpcService.EventHistoryRpcServiceClient>(options => options.Address = new Uri(hostEnvironment.BaseAddress));
        services.AddTransient<IEventHistoryExportClient, EventHistoryExportClient>();

        // Returns the same collection so that registration calls can be chained.
        return services;
    }
}
