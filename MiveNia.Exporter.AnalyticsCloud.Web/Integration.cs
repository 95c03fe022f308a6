/*
 * Holds the identifier string for this integration.
 */
namespace MiveNia.Exporter.AnalyticsCloud.Web;

internal static class Integration
{
    public const string Id = "analytics-cloud";
}
