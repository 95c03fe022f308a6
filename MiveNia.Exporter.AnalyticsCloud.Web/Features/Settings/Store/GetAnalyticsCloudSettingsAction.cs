/*
 * Empty store action record: it has no fields, so every instance compares equal to every other.
 */
namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Store;

public record GetAnalyticsCloudSettingsAction;
