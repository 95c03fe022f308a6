/*
 * One row naming a document, its type, and a source-to-target queue move reported by the
 * missing-transition query.
 */
namespace MiveNia.Exporter.AnalyticsCloud.Validation.Models;

public record MissingTransitionReport
{
    public string DocumentType { get; set; }
    public string DocumentNum { get; set; }
    public string SourceQueue { get; set; }
    public string TargetQueue { get; set; }
}
