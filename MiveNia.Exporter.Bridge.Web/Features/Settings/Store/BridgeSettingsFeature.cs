/*
 * Registers the Fluxor feature named BridgeSettings and its starting state: empty settings and
 * companies, no error, not loading, and Initialized false, which stops company selections from
 * reloading settings until it turns true.
 */
using Fluxor;
using MiveNia.Exporter.Bridge.Web.Features.Settings.Models;
using System.Collections.Generic;

namespace MiveNia.Exporter.Bridge.Web.Features.Settings.Store;

public class BridgeSettingsFeature : Feature<BridgeSettingsState>
{
    public override string GetName() => "BridgeSettings";

    protected override BridgeSettingsState GetInitialState()
    {
        return new BridgeSettingsState
        {
            BridgeSettings = new BridgeSettings(),
            Companies = new List<Company>(),
            Exception = null,
            Initialized = false,
            Loading = false,
            Message = string.Empty
        };
    }
}
