/*
 * Bundles a document's audit rows, its own row and its event rows.
 */
namespace MiveNia.Exporter.AnalyticsCloud.Validation.Models;

public record DocumentTroubleShootingReport
{
    public List<AuditLog> AuditLogs { get; set; }
    public Document Document { get; set; }
    public List<EventAudit> Events { get; set; }
}
