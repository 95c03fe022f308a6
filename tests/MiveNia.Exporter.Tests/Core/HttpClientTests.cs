/*
 * Checks that JsonHttpClient, given a 502 reply whose body is HTML rather than JSON, throws
 * HttpRequestException carrying the status code rather than surfacing a JSON parse failure.
 */
using System.Net;
using MiveNia.Exporter.Core.Http;
using MiveNia.Exporter.Tests.AnalyticsCloud;
using Xunit;

namespace MiveNia.Exporter.Tests.Core;

public class HttpClientTests
{
    /// <summary>
    /// Target type for the response body. Its shape does not matter here because the error body
    /// never parses as JSON.
    /// </summary>
    public class Reply
    {
        public string detail { get; set; }
    }

    [Fact]
    public async Task JsonHttpClient_ReportsTheStatus_WhenAnErrorBodyIsNotJson()
    {
        var client = new JsonHttpClient(new HttpClient(new StubHandler((_, _) => StubHandler.Reply(HttpStatusCode.BadGateway, "<html>Bad Gateway</html>"))));

        var error = await Assert.ThrowsAsync<HttpRequestException>(() => client.SendAsync<Reply>(new Uri("https://ac.test/api/"), HttpMethod.Post, new { }));

        Assert.Equal(HttpStatusCode.BadGateway, error.StatusCode);
    }
}
