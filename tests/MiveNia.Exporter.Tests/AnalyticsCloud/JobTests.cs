/*
 * Runs each Analytics Cloud job or service once against the doubles and checks what it sent and
 * stored. The watchdog pings with the GP, SQL Server and exporter versions, but only when every
 * feature reports healthy. Workflow sync posts pending events in ApiBatchSize batches and moves
 * only the accepted ids into the exported table, and the GP table sync posts every repository
 * page. The event history export queries from the requested start date and posts every event.
 * Assertions read StubHandler.Requests and the records kept by FakeDapper and FakeRepository.
 */
using System.Data;
using System.Net;
using System.Text.Json;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.Logging.Abstractions;
using MiveNia.Exporter.AnalyticsCloud.Clients;
using MiveNia.Exporter.AnalyticsCloud.Clients.Models;
using MiveNia.Exporter.AnalyticsCloud.EventExport.Clients.Models;
using MiveNia.Exporter.AnalyticsCloud.EventExport.Exporters;
using MiveNia.Exporter.AnalyticsCloud.Protobuf;
using MiveNia.Exporter.AnalyticsCloud.SystemSync.Clients;
using MiveNia.Exporter.AnalyticsCloud.SystemSync.Quartz;
using MiveNia.Exporter.AnalyticsCloud.SystemSync.Tables;
using MiveNia.Exporter.AnalyticsCloud.Watchdog;
using MiveNia.Exporter.AnalyticsCloud.Watchdog.Clients;
using MiveNia.Exporter.Core.Http;
using MiveNia.Exporter.Core.Utilities;
using Xunit;
using EventHistoryService = MiveNia.Exporter.AnalyticsCloud.EventExport.Exporters.EventHistoryRpcService;

namespace MiveNia.Exporter.Tests.AnalyticsCloud;

public class JobTests
{
    /// <summary>
    /// A feature watchdog whose health answer is fixed by the constructor argument.
    /// </summary>
    private sealed class Feature(bool healthy) : IAnalyticsCloudFeatureWatchdog
    {
        public Task<bool> IsHealthy(CancellationToken cancellationToken = default) => Task.FromResult(healthy);
    }

    /// <summary>
    /// One unhealthy feature out of two is enough to suppress the ping.
    /// </summary>
    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 0)]
    public async Task Watchdog_pings_with_the_versions_unless_a_feature_is_unhealthy(bool secondFeatureHealthy, int pings)
    {
        var options = AC.Options();
        var handler = StubHandler.Ok("\"pong\"");
        // Built directly on an HttpClient over the handler, not through the client factory.
        var client = new ExporterPingClient(new HttpClient(handler), NullLogger<AnalyticsCloudClient>.Instance, options);
        var job = new WatchdogJob(NullLogger<WatchdogJob>.Instance, client, AC.Context(AC.Monitor(options)),
            new[] { new Feature(true), new Feature(secondFeatureHealthy) });

        await job.Execute();

        Assert.Equal(pings, handler.Requests.Count);
        if (pings == 0) return;
        var (request, body) = handler.Requests[0];
        Assert.Equal("https://ac.test/api/exporter/ping/", request.RequestUri.ToString());
        var details = JsonDocument.Parse(body).RootElement.GetProperty("details");
        // The versions come from VersionLicenseManager through the company context built by
        // AC.Context.
        Assert.Equal("18.4", details.GetProperty("gp_version").GetString());
        Assert.Equal("15.0", details.GetProperty("sql_version").GetString());
        // Only checked for being non-empty, because it depends on the build under test.
        Assert.False(string.IsNullOrEmpty(details.GetProperty("exporter_version").GetString()));
    }

    [Fact]
    public async Task Workflow_sync_posts_pending_events_in_batches_and_moves_only_accepted_ones()
    {
        var options = AC.Monitor(AC.Options(batchSize: 2));
        // Five events with ids 1 to 5 and a batch size of 2 give the batches {1,2}, {3,4} and {5}.
        var dapper = new FakeDapper
        {
            Rows = type => type == typeof(DocumentCreatedEventDetail)
                ? Enumerable.Range(1, 5).Select(i => new DocumentCreatedEventDetail { Id = i, EventType = "DocumentCreated", DocumentNum = $"ORD{i}" })
                : Array.Empty<object>(),
        };
        // The third batch is rejected.
        var handler = new StubHandler((_, n) => n < 3
            ? StubHandler.Reply(HttpStatusCode.OK, "{}")
            : StubHandler.Reply(HttpStatusCode.BadRequest, "{\"detail\":\"rejected\"}"));
        var job = new WorkflowEventSystemSyncJob(NullLogger<WorkflowEventSystemSyncJob>.Instance, AC.Context(options),
            new FakeConnectionFactory(), dapper, AC.Reader(), AC.Ingress(handler, options));

        // The rejected batch ends the run with an exception that carries the parsed "detail".
        var ex = await Assert.ThrowsAsync<HttpRequestException<IngressResponse>>(() => job.Execute());

        Assert.Equal("rejected", ex.Result.Detail);
        // All three batches were posted in id order; the third is the one rejected.
        Assert.Equal(new[] { "1,2", "3,4", "5" }, handler.Requests.Select(r =>
            string.Join(",", JsonDocument.Parse(r.Body).RootElement.EnumerateArray().Select(e => e.GetProperty("id").GetInt64()))));
        Assert.Contains("ORD1", handler.Requests[0].Body);
        // Each move passes the ids as a DataTable with an Id column. Only the two accepted batches
        // were moved, so event 5 stays pending.
        var moved = dapper.Executes.Select(e => (DataTable)e.Parameters["Ids"]).ToList();
        Assert.Equal(new[] { "1,2", "3,4" }, moved.Select(t => string.Join(",", t.Rows.Cast<DataRow>().Select(r => r["Id"]))));
        Assert.All(dapper.Executes, e => Assert.Contains("INTO [spexp].[DocumentCreatedEventExported]", e.Sql));
    }

    /// <summary>
    /// 5 rows in batches of 2 post pages of 2, 2 and 1. 4 rows post two pages and no trailing empty
    /// one. With no rows nothing is posted, even with a batch size of 0.
    /// </summary>
    [Theory]
    [InlineData(5, 2, new[] { 2, 2, 1 })]
    [InlineData(4, 2, new[] { 2, 2 })]
    [InlineData(0, 2, new int[0])]
    [InlineData(0, 0, new int[0])]
    public async Task Table_sync_sends_every_page(int rowCount, int batchSize, int[] pageSizes)
    {
        var options = AC.Options(batchSize);
        var repo = new FakeRepository<CustomersTable>();
        // Customer numbers C1 to Cn, in insertion order.
        repo.Rows.AddRange(Enumerable.Range(1, rowCount).Select(i => new CustomersTable { CUSTNMBR = $"C{i}" }));
        var handler = StubHandler.Ok();
        var client = new SystemSyncClient(new HttpClient(handler), NullLogger<AnalyticsCloudClient>.Instance, options);
        var job = new GpTableSystemSyncJob<CustomersTable>(NullLogger<GpTableSystemSyncJob<CustomersTable>>.Instance,
            AC.Context(AC.Monitor(options)), repo, client, new DateTimeOffsetProvider());

        await job.Execute();

        var pages = handler.Requests.Select(r => JsonDocument.Parse(r.Body).RootElement).ToList();
        Assert.Equal(pageSizes, pages.Select(p => p.GetProperty("rows").GetArrayLength()));
        // Rows arrive in repository order, with none lost or repeated across pages.
        Assert.Equal(repo.Rows.Select(c => c.CUSTNMBR),
            pages.SelectMany(p => p.GetProperty("rows").EnumerateArray().Select(r => r.GetProperty("CUSTNMBR").GetString())));
        Assert.All(pages, p => Assert.Equal("CustomersTable", p.GetProperty("table").GetString()));
        // Every page shares one query_time. With no pages, DefaultIfEmpty yields a single null, so
        // Single still passes.
        Assert.Single(pages.Select(p => p.GetProperty("query_time").GetString()).Distinct().DefaultIfEmpty());
        // Every page read orders by CUSTNMBR, the column that keeps the paging stable.
        Assert.All(repo.Pages, p => Assert.Equal("CUSTNMBR", p.OrderBy));
    }

    [Fact]
    public async Task Event_history_export_reads_from_the_start_date_and_posts_every_event()
    {
        var options = AC.Monitor(AC.Options(batchSize: 2));
        // Three created events and one closed event with a batch size of 2 give posts of 2, 1 and
        // 1.
        var dapper = new FakeDapper
        {
            Rows = type => type == typeof(DocumentCreatedEventDetail)
                ? Enumerable.Range(1, 3).Select(i => new DocumentCreatedEventDetail { DocumentNum = $"ORD{i}", EventType = "DocumentCreated" })
                : type == typeof(DocumentClosedEventDetail)
                    ? new[] { new DocumentClosedEventDetail { DocumentNum = "ORD1", FinalQueue = "SHIPPED" } }
                    : Array.Empty<object>(),
        };
        var handler = StubHandler.Ok();
        var service = new EventHistoryService(NullLogger<EventHistoryService>.Instance, AC.Context(options), new FakeConnectionFactory(),
            dapper, AC.Reader(), AC.Ingress(handler, options));
        // A UTC start time, converted to a protobuf Timestamp for the request.
        var start = new DateTime(2023, 1, 1, 5, 0, 0, DateTimeKind.Utc);

        await service.ExportEventHistory(new ExportEventHistoryRequest { StartDate = Timestamp.FromDateTime(start) }, new TestCallContext());

        // Three queries ran, and each is parameterised by @startDate.
        Assert.Equal(3, dapper.Queries.Count);
        // The test expects the UTC start to be passed as local time, so it compares against
        // start.ToLocalTime() on whatever time zone runs it.
        Assert.All(dapper.Queries, q => Assert.Equal(start.ToLocalTime(), q.Parameters["startDate"]));
        Assert.All(dapper.Queries, q => Assert.Contains("@startDate", q.Sql));
        Assert.Equal(new[] { 2, 1, 1 }, handler.Requests.Select(r => JsonDocument.Parse(r.Body).RootElement.GetArrayLength()));
        // The third post holds the closed event, with FinalQueue sent as "final_queue".
        Assert.Contains("\"final_queue\":\"SHIPPED\"", handler.Requests[2].Body);
    }
}
