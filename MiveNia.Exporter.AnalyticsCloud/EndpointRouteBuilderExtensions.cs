/*
 * Maps the settings and event history gRPC services onto the endpoint routes.
 */
using MiveNia.Exporter.AnalyticsCloud.EventExport.Exporters;
using MiveNia.Exporter.AnalyticsCloud.UserSettings;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;

namespace MiveNia.Exporter.AnalyticsCloud
{
    public static class EndpointRouteBuilderExtensions
    {
        public static void MapAnalyticsCloudServices(this IEndpointRouteBuilder endpoints)
        {
            // EnableGrpcWeb lets browser clients that cannot speak native gRPC call these
            // services.
            endpoints.MapGrpcService<AnalyticsCloudSettingsRpcService>().EnableGrpcWeb();
            endpoints.MapGrpcService<EventHistoryRpcService>().EnableGrpcWeb();
        }
    }
}
