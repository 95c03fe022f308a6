/*
 * One row of spexp.ErrorLog. Its property names double as the column names used by the sort
 * whitelist and the index.
 */
using MiveNia.Exporter.Core.Models;
using MiveNia.Exporter.Core.Sql.Attributes;

namespace MiveNia.Exporter.Core.ErrorLogs.Models;

public class ErrorLog : Entity, IGuidId
{
    [Key]
    public Guid Id { get; set; }

    public string Description { get; set; }
    public DateTimeOffset Timestamp { get; set; }
    public string InternalId { get; set; }
    public string ExternalId { get; set; }
    public string EntityType { get; set; }
    public string Integration { get; set; }
}
