using MiveNia.Exporter.Core.Integrations;

namespace MiveNia.Exporter.AnalyticsCloud
{
    /// <summary>
    /// The Analytics Cloud integration's initializer, resolvable apart from the other integrations.
    /// </summary>
    public interface IAnalyticsCloudInitializer : IIntegrationInitializer
    {
    }
}
