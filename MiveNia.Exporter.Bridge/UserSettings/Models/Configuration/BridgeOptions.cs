/*
 * Bridge settings as bound from configuration. It also serves as the source of current values when
 * a save is merged.
 */
namespace MiveNia.Exporter.Bridge.UserSettings.Models.Configuration
{
    public class BridgeOptions
    {
        public Guid Id { get; set; }

        /// <summary>
        /// Defaults apply only when configuration gives no value. Tenant, environment, client
        /// credentials and CompanyId default to empty.
        /// </summary>
        public string Scheme { get; set; } = "https";

        public string HostName { get; set; } = "api.businesscentral.dynamics.com";

        public string ApiVersion { get; set; } = "v2.0";

        public string ConnectorPath { get; set; } = "api/miveNia/apiConnector";

        public string ConnectorVersion { get; set; } = "v1.0";

        public string CompanyId { get; set; } = string.Empty;

        public string TenantId { get; set; } = string.Empty;

        public string Environment { get; set; } = string.Empty;

        public string ClientId { get; set; } = string.Empty;

        public string ClientSecret { get; set; } = string.Empty;

        public string OAuthScheme { get; set; } = "https";

        public string OAuthHostName { get; set; } = "login.microsoftonline.com";

        public string OAuthPath { get; set; } = "oauth2/v2.0/token";

        public int PageSize { get; set; } = 1000;

        public int BatchSize { get; set; } = 50;

        /// <summary>
        /// Computed when each instance is created, from the local date that day. AddYears clamps a
        /// leap day, so 29 February gives 28 February of the year before.
        /// </summary>
        public DateTime? StartDate { get; set; } = DateTime.Today.AddYears(-1);
    }
}
