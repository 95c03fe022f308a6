namespace MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Configuration
{
    /// <summary>
    /// A company's Analytics Cloud settings as read from its settings row. Every value has a
    /// non-null default, because the SQL configuration source publishes each one with ToString().
    /// </summary>
    public class AnalyticsCloudOptions
    {
        public Guid Id { get; set; }

        public string Token { get; set; } = string.Empty;

        public string CompanyId { get; set; } = string.Empty;

        public string ApiUrl { get; set; } = string.Empty;

        public int ApiBatchSize { get; set; } = 100;

        public int SystemSyncIntervalSeconds { get; set; } = 60;
    }
}
