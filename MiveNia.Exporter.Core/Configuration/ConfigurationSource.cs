/*
 * A configuration source whose Build just calls ProviderFactory with itself, so ProviderFactory
 * must be set before the builder builds.
 */
using Microsoft.Extensions.Configuration;

namespace MiveNia.Exporter.Core.Configuration
{
    public class ConfigurationSource : IConfigurationSource
    {
        public Func<ConfigurationSource, IConfigurationProvider> ProviderFactory { get; set; }

        public IConfigurationProvider Build(IConfigurationBuilder builder) => ProviderFactory.Invoke(this);
    }
}
