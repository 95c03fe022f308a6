/*
 * Maps the company, error-log and job gRPC services onto the endpoint routes with gRPC-Web
 * enabled, so gRPC-Web clients can reach them as well as plain gRPC clients.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.ErrorLogs;

namespace MiveNia.Exporter.Core;

public static class EndpointRouteBuilderExtensions
{
    public static void MapCoreServices(this IEndpointRouteBuilder endpoints)
    {
        endpoints.MapGrpcService<CompanyRpcService>().EnableGrpcWeb();
        endpoints.MapGrpcService<ErrorLogRpcService>().EnableGrpcWeb();
        endpoints.MapGrpcService<Quartz.JobRpcService>().EnableGrpcWeb();
    }
}
