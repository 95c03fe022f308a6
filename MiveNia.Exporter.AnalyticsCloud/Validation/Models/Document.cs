/*
 * A document's open state, customer number and batch, looked up by document number.
 */
namespace MiveNia.Exporter.AnalyticsCloud.Validation.Models;

public record Document
{
    public bool IsOpen { get; set; }
    public string? CustomerNum { get; set; }
    public string? Batch { get; set; }
}
