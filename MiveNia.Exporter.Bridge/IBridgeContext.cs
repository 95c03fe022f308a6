using MiveNia.Exporter.Bridge.UserSettings.Models.Configuration;
using MiveNia.Exporter.Core.Integrations;

namespace MiveNia.Exporter.Bridge;

/// <summary>
/// The current company's context with its Bridge options.
/// </summary>
public interface IBridgeContext : IIntegrationContext<BridgeOptions>
{
}
