/*
 * Positional record holding one AnalyticsCloudSettings; two instances are equal when their
 * settings values compare equal.
 */
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Models;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Store;

public record SaveAnalyticsCloudSettingsAction(AnalyticsCloudSettings AnalyticsCloudSettings);
