/*
 * Defines two action records: one carries an EventHistory to export, the other signals export
 * failure.
 */
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Models;
using MiveNia.Exporter.Web.Core.Store;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Store
{
    public record ExportEventHistoryAction(EventHistory EventHistory);

    public record ExportEventHistoryFailureAction : FailureAction;
}
