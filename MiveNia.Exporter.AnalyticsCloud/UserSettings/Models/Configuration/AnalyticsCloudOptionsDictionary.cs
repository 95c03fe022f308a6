namespace MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Configuration
{
    /// <summary>
    /// Analytics Cloud options keyed by company name.
    /// </summary>
    public class AnalyticsCloudOptionsDictionary : Dictionary<string, AnalyticsCloudOptions>
    {
    }
}
