using MiveNia.Exporter.Core.Integrations;

namespace MiveNia.Exporter.Bridge;

/// <summary>
/// The Bridge integration's initializer (Id "bridge"), injected where Bridge code needs it by
/// its own type.
/// </summary>
public interface IBridgeInitializer : IIntegrationInitializer
{
}
