namespace MiveNia.Exporter.AnalyticsCloud
{
    /// <summary>
    /// Builds an Analytics Cloud context for a company given by name.
    /// </summary>
    public interface IAnalyticsCloudContextFactory
    {
        IAnalyticsCloudContext Create(string companyName);
    }
}
