/*
 * Registers registry-backed providers through ConfigurationSource. AddCompanyRegistry reads
 * company connection strings under the subkey, and AddRegistry uses RegistryConfigurationProvider
 * for that subkey. Each build of the configuration creates a new provider.
 */
using Microsoft.Extensions.Configuration;

namespace MiveNia.Exporter.Core.Configuration.Registry
{
    public static class ConfigurationBuilderExtensions
    {
        public static IConfigurationBuilder AddCompanyRegistry(
            this IConfigurationBuilder builder,
            string subKey) =>
            builder.Add<ConfigurationSource>(source =>
            {
                source.ProviderFactory = _ => new CompanyConfigurationProvider(subKey);
            });

        public static IConfigurationBuilder AddRegistry(
            this IConfigurationBuilder builder,
            string subKey) =>
            builder.Add<ConfigurationSource>(source =>
            {
                source.ProviderFactory = _ => new RegistryConfigurationProvider(subKey);
            });
    }

}
