using MiveNia.Exporter.Bridge.Web.Features.Settings.Models;

namespace MiveNia.Exporter.Bridge.Web.Features.Settings.Clients;

/// <summary>
/// Reads and saves the Bridge settings of the selected company and lists its Business Central
/// companies.
/// </summary>
public interface IBridgeSettingsClient
{
    Task<(BridgeSettings bridgeSettings, List<Company> companies, List<string> warnings)> GetBridgeSettingsAsync();

    /// <summary>
    /// Returns the saved settings and whether a valid Business Central access token exists for them.
    /// </summary>
    Task<(BridgeSettings bridgeSettings, bool hasAccessToken)> SaveBridgeSettingsAsync(BridgeSettings bridgeSettings);

    Task<List<Company>> GetCompaniesAsync();
}
