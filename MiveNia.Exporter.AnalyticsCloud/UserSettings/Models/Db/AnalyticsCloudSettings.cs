/*
 * Holds one stored settings row, mapped both ways to AnalyticsCloudOptions; ChangedOn exists only
 * on the row, not on the options.
 */
using MiveNia.Exporter.Core.Models;
using MiveNia.Exporter.Core.Sql.Attributes;

namespace MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Db
{
    /// <summary>
    /// The stored settings row (spexp.AnalyticsCloudSettings); the column names match its migration.
    /// </summary>
    public class AnalyticsCloudSettings : IGuidId
    {
        /// <summary>
        /// The mapping from the gRPC DTO ignores Id, so a client can never set the row key.
        /// </summary>
        [Key]
        public Guid Id { get; set; }

        public string Token { get; set; } = string.Empty;

        public string CompanyId { get; set; } = string.Empty;

        public string ApiUrl { get; set; } = string.Empty;

        public int ApiBatchSize { get; set; }

        public int SystemSyncIntervalSeconds { get; set; }

        public DateTimeOffset ChangedOn { get; set; }
    }
}
