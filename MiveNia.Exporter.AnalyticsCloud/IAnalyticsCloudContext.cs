using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Configuration;
using MiveNia.Exporter.Core.Integrations;

namespace MiveNia.Exporter.AnalyticsCloud
{
    /// <summary>
    /// The current company's context with its Analytics Cloud options.
    /// </summary>
    public interface IAnalyticsCloudContext : IIntegrationContext<AnalyticsCloudOptions>
    {
    }
}
