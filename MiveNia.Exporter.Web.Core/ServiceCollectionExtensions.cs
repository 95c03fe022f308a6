/*
 * Registers the Blazor WebAssembly client's services: AutoMapper profiles, gRPC-Web clients for
 * the company, error log and job RPC services (each paired with a transient wrapper client), and
 * scoped browser tab and broadcast channel services. AddGrpcWebClient is the shared path for every
 * gRPC registration here: it adds the generated client and replaces its primary handler with a
 * GrpcWebHandler that sends gRPC-Web over HTTP/1.1. AddCore takes the host environment because
 * every client's address comes from the app's base address.
 */
using Grpc.Net.Client.Web;
using Grpc.Net.ClientFactory;

using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;

using MiveNia.Exporter.Protobuf;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Clients;
using MiveNia.Exporter.Web.Core.Features.ErrorLogs.Clients;
using MiveNia.Exporter.Web.Core.Features.Jobs.Clients;
using MiveNia.Exporter.Web.Core.Utilities;

using System;
using System.Net.Http;
using System.Reflection;

namespace MiveNia.Exporter.Web.Core;

/// <summary>
/// Provides extension methods for <see cref="IServiceCollection"/>.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Configures a gRPC Web client using the specified client options.
    /// </summary>
    /// <typeparam name="TClient"></typeparam>
    /// <param name="services"></param>
    /// <param name="configureClient"></param>
    /// <returns></returns>
    public static IHttpClientBuilder AddGrpcWebClient<TClient>(this IServiceCollection services, Action<GrpcClientFactoryOptions> configureClient)
        where TClient : class =>
        services
            .AddGrpcClient<TClient>(configureClient)
            .ConfigurePrimaryHttpMessageHandler(() => new GrpcWebHandler(new HttpClientHandler()) { HttpVersion = new System.Version(1, 1) });

    /// <summary>
    /// Adds core services.
    /// </summary>
    /// <param name="services"></param>
    /// <param name="hostEnvironment"></param>
    /// <returns></returns>
    public static IServiceCollection AddCore(this IServiceCollection services, IWebAssemblyHostEnvironment hostEnvironment)
    {
        // Only profiles defined in this assembly are found; profiles in other assemblies would
        // need their own registration.
        services.AddAutoMapper(Assembly.GetExecutingAssembly());
        services.AddTransient<PasswordVisibility>();

        // Resolves calls against the origin that served the app, so the RPC services must be
        // reachable at that same base address.
        services.AddGrpcWebClient<CompanyRpcService.CompanyRpcServiceClient>(options => options.Address = new Uri(hostEnvironment.BaseAddress));
        // The wrapper depends on the generated client registered just above, so this pairing must
        // be kept for each service.
        services.AddTransient<ICompanyClient, CompanyClient>();

        services.AddGrpcWebClient<ErrorLogRpcService.ErrorLogRpcServiceClient>(options => options.Address = new Uri(hostEnvironment.BaseAddress));
        services.AddTransient<IErrorLogClient, ErrorLogClient>();

        services.AddGrpcWebClient<JobRpcService.JobRpcServiceClient>(options => options.Address = new Uri(hostEnvironment.BaseAddress));
        services.AddTransient<IJobClient, JobClient>();

        // In Blazor WebAssembly a scoped service lives for the whole app session, so one instance
        // is shared per tab.
        services.AddScoped<IBrowserTabService, BrowserTabService>();

        services.AddScoped<IBroadcastChannelService, BroadcastChannelService>();

        // Returning the collection lets callers chain further registrations.
        return services;
    }
}
