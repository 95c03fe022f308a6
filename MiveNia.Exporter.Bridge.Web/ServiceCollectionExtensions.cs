/*
 * Registers the bridge module's services: AutoMapper profiles from this assembly, the "bridge"
 * authorization policy, and gRPC-Web clients for the settings and OAuth services with their
 * transient wrappers. It returns the same collection for chaining.
 */
namespace MiveNia.Exporter.Bridge.Web
{
	using System;
	using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
	using Microsoft.Extensions.DependencyInjection;
	using Microsoft.AspNetCore.Authorization;

	using MiveNia.Exporter.Web.Core;
	using MiveNia.Exporter.Web.Core.Auth;
	using MiveNia.Exporter.Bridge.Protobuf;
	using MiveNia.Exporter.Bridge.Web.Features.Settings.Clients;
	using MiveNia.Exporter.Bridge.Web.Features.OAuth.Clients;

	public static class ServiceCollectionExtensions
	{
		public static IServiceCollection AddBridge(
			this IServiceCollection services, 
			IWebAssemblyHostEnvironment hostEnvironment)
		{
			services.AddAutoMapper(typeof(ServiceCollectionExtensions).Assembly);

			services.AddAuthorizationCore(options =>
			{
				options.AddPolicy("bridge", policy =>
				{
					// A user passes only with a claim of type AuthorizedIntegration whose value is
					// exactly "bridge"; BridgeLayout refers to this policy by name.
					policy.RequireClaim(ClaimTypes.AuthorizedIntegration, "bridge");
				});
			});

			// Both gRPC-Web clients target the app's own base address, so calls go back to the
			// server that hosted the WebAssembly app.
			services.AddGrpcWebClient<BridgeSettingsRpcService.BridgeSettingsRpcServiceClient>(options => options.Address = new Uri(hostEnvironment.BaseAddress));
			services.AddTransient<IBridgeSettingsClient, BridgeSettingsClient>();

			services.AddGrpcWebClient<OAuthService.OAuthServiceClient>(options => options.Address = new Uri(hostEnvironment.BaseAddress));
			services.AddTransient<IOAuthClient, OAuthClient>();

			return services;
		}
	}
}
