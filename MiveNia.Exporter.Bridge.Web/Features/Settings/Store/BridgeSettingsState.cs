/*
 * Immutable state record that adds the Bridge settings and company list to the shared status
 * fields from BaseState.
 */
using MiveNia.Exporter.Bridge.Web.Features.Settings.Models;
using MiveNia.Exporter.Web.Core.Store;
using System.Collections.Generic;

namespace MiveNia.Exporter.Bridge.Web.Features.Settings.Store;

public record BridgeSettingsState : BaseState
{
    public BridgeSettings BridgeSettings { get; init; }
    public List<Company> Companies { get; init; }
}
