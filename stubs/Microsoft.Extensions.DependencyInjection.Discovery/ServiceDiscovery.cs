// A stand-in for the service bootstrapper discovery library (Microsoft.Extensions.DependencyInjection.Discovery),
// which no package serves. Only the members the exporter calls.
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;

namespace Microsoft.Extensions.DependencyInjection.Discovery
{
    /// <summary>
    /// A class that registers one part's services.
    /// </summary>
    public interface IServiceDiscoveryBootstrapper
    {
        void ConfigureServices(IServiceCollection services);
    }

    /// <summary>
    /// Runs bootstrappers against a service collection.
    /// </summary>
    public static class ServiceCollectionDiscoveryExtensions
    {
        /// <summary>
        /// Builds <typeparamref name="T"/> with the host's IConfiguration and IWebHostEnvironment (taken from the
        /// collection's instance registrations) and runs its ConfigureServices. A bootstrapper runs once per collection.
        /// </summary>
        public static IServiceCollection BootstrapFrom<T>(this IServiceCollection services)
            where T : IServiceDiscoveryBootstrapper
        {
            if (services.Any(z => z.ServiceType == typeof(BootstrapperMarker<T>)))
            {
                return services;
            }

            services.AddSingleton(new BootstrapperMarker<T>());

            var configuration = FindInstance<IConfiguration>(services);
            var environment = FindInstance<IWebHostEnvironment>(services);

            var constructor = typeof(T).GetConstructors()
                .OrderByDescending(z => z.GetParameters().Length)
                .First(z => z.GetParameters().All(p => p.ParameterType == typeof(IConfiguration) || p.ParameterType == typeof(IWebHostEnvironment)));

            var arguments = constructor.GetParameters()
                .Select(p => p.ParameterType == typeof(IConfiguration) ? (object)configuration : environment)
                .ToArray();

            var bootstrapper = (T)constructor.Invoke(arguments);
            bootstrapper.ConfigureServices(services);

            return services;
        }

        private static TService FindInstance<TService>(IServiceCollection services)
            where TService : class
        {
            return services
                .Where(z => z.ServiceType == typeof(TService) && !z.IsKeyedService)
                .Select(z => z.ImplementationInstance as TService ?? (z.ImplementationFactory?.Invoke(null) as TService))
                .LastOrDefault(z => z != null);
        }

        private sealed class BootstrapperMarker<T>
        {
        }
    }
}
