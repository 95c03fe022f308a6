namespace MiveNia.Exporter.AnalyticsCloud.Watchdog.Clients
{
    /// <summary>
    /// Sends the watchdog's ping to the Analytics Cloud API.
    /// </summary>
    public interface IExporterPingClient
    {
        Task<string> Ping(ExporterPingRequest request, CancellationToken cancellationToken = default);
    }
}
