/*
 * One row per document type, comparing actual and expected open counts alongside counts of
 * created, transition and closed events.
 */
namespace MiveNia.Exporter.AnalyticsCloud.Validation.Models;

public record DocumentTypeReport
{
    public string DocumentType { get; set; }
    public int ActualTotalOpen { get; set; }
    public int ExpectedTotalOpen { get; set; }
    public int TotalCreatedEvents { get; set; }
    public int TotalTransitionEvents { get; set; }
    public int TotalClosedEvents { get; set; }
}
