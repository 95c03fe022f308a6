/*
 * Contract for fetching and saving settings; both methods yield the settings model as the server
 * reports it.
 */
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Models;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Clients;

public interface IAnalyticsCloudSettingsClient
{
    Task<AnalyticsCloudSettings> GetAnalyticsCloudSettingsAsync(CancellationToken cancellationToken = default);
    Task<AnalyticsCloudSettings> SaveAnalyticsCloudSettingsAsync(AnalyticsCloudSettings settings, CancellationToken cancellationToken = default);
}
