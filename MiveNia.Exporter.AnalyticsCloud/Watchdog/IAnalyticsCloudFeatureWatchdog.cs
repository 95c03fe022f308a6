namespace MiveNia.Exporter.AnalyticsCloud.Watchdog
{
    /// <summary>
    /// A feature's health as the watchdog sees it; one unhealthy feature stops the ping.
    /// </summary>
    public interface IAnalyticsCloudFeatureWatchdog
    {
        Task<bool> IsHealthy(CancellationToken cancellationToken = default);
    }
}
