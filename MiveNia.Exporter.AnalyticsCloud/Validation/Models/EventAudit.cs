/*
 * One event row for a document, with its timestamp, its source and target queues and its text.
 */
namespace MiveNia.Exporter.AnalyticsCloud.Validation.Models;

public record EventAudit
{
    public int AuditId { get; set; }
    public DateTimeOffset TimeStamp { get; set; }
    public string? SourceQueue { get; set; }
    public string? TargetQueue { get; set; }
    public string? AuditText { get; set; }
}
