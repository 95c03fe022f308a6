/*
 * Display model for one error log entry, carrying both the raw timestamp and a preformatted
 * local-time string.
 */
namespace MiveNia.Exporter.Web.Core.Features.ErrorLogs.Models;
public class ErrorLog
{
	public string Description { get; set; }
	public string InternalId { get; set; }
	public string ExternalId { get; set; }
	public string EntityType { get; set; }
	public DateTimeOffset Timestamp { get; set; }
    public string FormattedTime { get; set; }
}
