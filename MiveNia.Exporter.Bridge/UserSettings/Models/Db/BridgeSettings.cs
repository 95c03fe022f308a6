/*
 * Database row for spexp.BridgeSettings, with Id marked as the key. It matches BridgeOptions field
 * for field, plus ChangedOn.
 */
using MiveNia.Exporter.Core.Models;
using MiveNia.Exporter.Core.Sql.Attributes;

namespace MiveNia.Exporter.Bridge.UserSettings.Models.Db
{
    public class BridgeSettings : IGuidId
    {
        [Key]
        public Guid Id { get; set; }

        /// <summary>
        /// The endpoint and OAuth strings and the sizes have no defaults here. A new instance
        /// leaves them null or zero until options are mapped onto it.
        /// </summary>
        public string Scheme { get; set; }

        public string HostName { get; set; }

        public string ApiVersion { get; set; }

        public string ConnectorPath { get; set; }

        public string ConnectorVersion { get; set; }

        public string CompanyId { get; set; } = string.Empty;

        public string TenantId { get; set; } = string.Empty;

        public string Environment { get; set; } = string.Empty;

        public string ClientId { get; set; } = string.Empty;

        public string ClientSecret { get; set; } = string.Empty;

        public string OAuthScheme { get; set; }

        public string OAuthHostName { get; set; }

        public string OAuthPath { get; set; }

        public int PageSize { get; set; }

        public int BatchSize { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTimeOffset ChangedOn { get; set; }
    }
}
