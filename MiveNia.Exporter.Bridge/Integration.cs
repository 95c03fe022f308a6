/*
 * Holds the integration's identifier and display name; the identifier also names the HTTP client.
 */
namespace MiveNia.Exporter.Bridge;

public static class Integration
{
    public const string Id = "bridge";
    public const string DisplayName = "Bridge";
}
