/*
 * Registers the settings slice under the name AnalyticsCloudSettings and starts it with empty
 * settings, not initialized and not loading, so the page's first render triggers a load.
 */
using Fluxor;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Models;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Store;

public class AnalyticsCloudSettingsFeature : Feature<AnalyticsCloudSettingsState>
{
    public override string GetName()
    {
        return nameof(AnalyticsCloudSettings);
    }

    protected override AnalyticsCloudSettingsState GetInitialState()
    {
        return new()
        {
            AnalyticsCloudSettings = new(),
            Exception = null,
            Initialized = false,
            Loading = false,
            Message = string.Empty
        };
    }
}
