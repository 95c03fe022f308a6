namespace MiveNia.Exporter.AnalyticsCloud.SystemSync.Clients
{
    /// <summary>
    /// Sends pages of GP table rows to the Analytics Cloud API.
    /// </summary>
    public interface ISystemSyncClient
    {
        Task PostRows<T>(string table, DateTimeOffset queryTime, List<T> rows, CancellationToken cancellationToken = default);
    }
}
