using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.AnalyticsCloud.Clients;
using MiveNia.Exporter.AnalyticsCloud.Clients.Models;
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Configuration;

namespace MiveNia.Exporter.AnalyticsCloud.SystemSync.Clients
{
    /// <summary>
    /// Posts GP table pages to the Analytics Cloud API with the company's credentials.
    /// </summary>
    public class SystemSyncClient : AnalyticsCloudClient, ISystemSyncClient
    {
        private const string _path = "api/exporter/sync/";

        public SystemSyncClient(HttpClient httpClient, ILogger<AnalyticsCloudClient> logger, AnalyticsCloudOptions options) : base(httpClient, logger, options)
        {
        }

        /// <summary>
        /// One page per request; the query time ties the pages of one sync run together.
        /// </summary>
        public async Task PostRows<T>(string table, DateTimeOffset queryTime, List<T> rows, CancellationToken cancellationToken = default)
        {
            await Post<IngressResponse>(_path, new SystemSyncRequest<T> { Table = table, QueryTime = queryTime, Rows = rows }, cancellationToken).ConfigureAwait(false);
        }

        private class SystemSyncRequest<T>
        {
            [JsonPropertyName("table")]
            public string Table { get; set; }

            [JsonPropertyName("query_time")]
            public DateTimeOffset QueryTime { get; set; }

            [JsonPropertyName("rows")]
            public List<T> Rows { get; set; }
        }
    }
}
