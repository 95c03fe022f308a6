/*
 * Declares Fluxor actions for the outcome of saving analytics cloud settings, plus the store state
 * that holds those settings.
 */
using Fluxor;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Models;
using MiveNia.Exporter.Web.Core.Store;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Store;

#region Actions
public record SaveAnalyticsCloudSettingsSuccessAction(
    AnalyticsCloudSettings AnalyticsCloudSettings
) { }

public record SaveAnalyticsCloudSettingsFailureAction : FailureAction { }
#endregion

public record AnalyticsCloudSettingsState : BaseState
{
    /// <summary>
    /// Nullable until settings are assigned; being init-only, updating it requires a new state
    /// record.
    /// </summary>
    public AnalyticsCloudSettings? AnalyticsCloudSettings { get; init; }
}
