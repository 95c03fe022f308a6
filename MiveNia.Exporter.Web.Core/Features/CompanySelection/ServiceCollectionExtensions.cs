/*
 * Registers the company-based authentication state provider and the Licensed authorization policy,
 * which the web client's pages can require.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using MiveNia.Exporter.Web.Core.Auth;
using MiveNia.Exporter.Web.Core.Features.CompanySelection;

namespace MiveNia.Exporter.Web.Core.Features.CompanySelection;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddCompanyAuthorization(this IServiceCollection services)
    {
        services.AddScoped<AuthenticationStateProvider, CompanyAuthenticationStateProvider>();

        // AddBridge also calls AddAuthorizationCore; the options delegate from each call is
        // applied, so the Licensed and "bridge" policies both get registered.
        services.AddAuthorizationCore(options =>
        {
        	// Passes when at least one authorized_integration claim exists, whatever its value.
        	options.AddPolicy(Policies.Licensed, policy => {
        		policy.RequireClaim(ClaimTypes.AuthorizedIntegration);
        	});
        });

        return services;
    }
}
