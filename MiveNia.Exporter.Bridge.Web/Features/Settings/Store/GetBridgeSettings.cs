/*
 * Fluxor actions for loading bridge settings: a parameterless request, and a success result
 * carrying the settings, companies and warnings.
 */
namespace MiveNia.Exporter.Bridge.Web.Features.Settings.Store
{
	using System.Collections.Generic;

	using Fluxor;

	using MiveNia.Exporter.Bridge.Web.Features.Settings.Clients;
	using MiveNia.Exporter.Bridge.Web.Features.Settings.Models;

	public record GetBridgeSettingsAction
	{ }

	public record GetBridgeSettingsSuccessAction(
		BridgeSettings BridgeSettings,
		List<Company> Companies,
		List<string> Warnings);
}
