/*
 * Maps the Bridge settings and OAuth gRPC services onto the endpoint routes, each with gRPC-Web
 * enabled so browser clients can call them.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using MiveNia.Exporter.Bridge.OAuth;
using MiveNia.Exporter.Bridge.UserSettings;



namespace MiveNia.Exporter.Bridge;

public static class EndpointRouteBuilderExtensions
{
    public static void MapBridgeServices(this IEndpointRouteBuilder endpoints)
    {
        endpoints.MapGrpcService<BridgeSettingsRpcService>().EnableGrpcWeb();
        endpoints.MapGrpcService<OAuthService>().EnableGrpcWeb();
    }
}
