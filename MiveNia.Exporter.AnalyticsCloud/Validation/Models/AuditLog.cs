/*
 * Holds one audit row for a document, as read by the troubleshooting report's audit query.
 */
namespace MiveNia.Exporter.AnalyticsCloud.Validation.Models;

public record AuditLog
{
    public int AuditId { get; set; }
    public DateTimeOffset AuditDateTime { get; set; }
    public string? Batch { get; set; }
    public string? AuditText { get; set; }
}
