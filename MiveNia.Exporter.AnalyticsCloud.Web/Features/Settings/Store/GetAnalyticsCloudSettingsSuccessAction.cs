/*
 * Immutable store action that carries one AnalyticsCloudSettings value, exposed through the
 * positional AnalyticsCloudSettings property.
 */
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Models;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Store;

public record GetAnalyticsCloudSettingsSuccessAction(AnalyticsCloudSettings AnalyticsCloudSettings);
