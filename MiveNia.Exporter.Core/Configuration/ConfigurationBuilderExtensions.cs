/*
 * Adds a configuration provider built by any factory. The factory is stored on a
 * ConfigurationSource, which calls it when the configuration is built.
 */
using Microsoft.Extensions.Configuration;

namespace MiveNia.Exporter.Core.Configuration
{
    public static class ConfigurationBuilderExtensions
    {
        public static IConfigurationBuilder AddProvider(
            this IConfigurationBuilder builder,
            Func<ConfigurationSource, IConfigurationProvider> providerFactory) =>
            builder.Add<ConfigurationSource>(source =>
            {
                source.ProviderFactory = providerFactory;
            });
    }
}
