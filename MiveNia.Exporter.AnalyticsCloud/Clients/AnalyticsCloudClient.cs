using Microsoft.Extensions.Logging;
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Configuration;
using MiveNia.Exporter.Core.Http;

namespace MiveNia.Exporter.AnalyticsCloud.Clients
{
    /// <summary>
    /// Base of the Analytics Cloud API clients: posts JSON to paths under the company's ApiUrl with
    /// its Token and CompanyId. An error reply with a body is thrown as HttpRequestException of the
    /// reply type.
    /// </summary>
    public class AnalyticsCloudClient
    {
        private readonly JsonHttpClient _client;
        private readonly AnalyticsCloudOptions _options;

        protected readonly ILogger<AnalyticsCloudClient> _logger;

        public AnalyticsCloudClient(HttpClient httpClient, ILogger<AnalyticsCloudClient> logger, AnalyticsCloudOptions options)
        {
            // A blank ApiUrl leaves the base address unset, so a request fails when it is sent.
            if (!string.IsNullOrWhiteSpace(options.ApiUrl))
            {
                httpClient.BaseAddress = new Uri(options.ApiUrl);
            }

            _client = new JsonHttpClient(httpClient);
            _logger = logger;
            _options = options;
        }

        protected async Task<T> Post<T>(string path, object body, CancellationToken cancellationToken = default)
            where T : class
        {
            var headers = new Dictionary<string, string>
            {
                ["Authorization"] = $"Token {_options.Token}",
                ["Company-Id"] = _options.CompanyId,
            };

            return await _client.SendAsync<T>(new Uri(path, UriKind.Relative), HttpMethod.Post, body, headers, cancellationToken).ConfigureAwait(false);
        }
    }
}
