/*
 * Store action record that derives from FailureAction and adds no members of its own.
 */
using MiveNia.Exporter.Web.Core.Store;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Store;

public record GetAnalyticsCloudSettingsFailureAction : FailureAction;
