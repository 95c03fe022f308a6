/*
 * Exercises error-log access against the harness's fake connection, which records each SQL command
 * text and answers it with whatever DataTable the Answer callback returns. The listing test runs
 * the RPC service over a real DapperRepository and SqlQueryProvider, then inspects the page query,
 * the count query and the mapped response. The save test writes an error log and an OAuth token
 * through two repositories that share one company context, and checks that the generated Id comes
 * back and that each insert targets its own table.
 */
using System.Data;
using Microsoft.Extensions.Logging.Abstractions;
using MiveNia.Exporter.Core.ErrorLogs;
using MiveNia.Exporter.Core.OAuth.Models;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Utilities;
using MiveNia.Exporter.Protobuf;
using Xunit;
using ErrorLog = MiveNia.Exporter.Core.ErrorLogs.Models.ErrorLog;
using ErrorLogRpcService = MiveNia.Exporter.Core.ErrorLogs.ErrorLogRpcService;

namespace MiveNia.Exporter.Tests.Core;

public class ErrorLogRpcServiceTests
{
    private static readonly Guid LogId = Guid.NewGuid();

    /// <summary>
    /// Picks the result by the query's prefix. The count query gets one row holding 42. Any other
    /// query gets one error-log row whose Description ends in spaces and whose InternalId is null,
    /// so the response mapping's trimming and null handling can be seen in the assertions.
    /// </summary>
    private static DataTable Answer(string sql)
    {
        var table = new DataTable();
        if (sql.StartsWith("SELECT COUNT(*)"))
        {
            table.Columns.Add("Count", typeof(int));
            table.Rows.Add(42);
            return table;
        }

        table.Columns.Add("Id", typeof(Guid));
        table.Columns.Add("Description", typeof(string));
        table.Columns.Add("Timestamp", typeof(DateTimeOffset));
        table.Columns.Add("InternalId", typeof(string));
        table.Columns.Add("Integration", typeof(string));
        table.Rows.Add(LogId, "Customer rejected  ", new DateTimeOffset(2024, 5, 1, 8, 0, 0, TimeSpan.Zero), null, "bridge");
        return table;
    }

    /// <summary>
    /// Each case pairs a requested sort with the ORDER BY the query must contain. A known column
    /// keeps the requested direction. Column text carrying extra SQL falls back to Timestamp with
    /// the requested direction, where false gives desc. An empty column also falls back to
    /// Timestamp.
    /// </summary>
    [Theory]
    [InlineData("Description", true, "Description asc")]
    [InlineData("Description; DROP TABLE spexp.ErrorLog", false, "Timestamp desc")]
    [InlineData("", true, "Timestamp asc")]
    public async Task ListErrorLogs_PagesWithWhitelistedSort(string sortColumn, bool ascending, string expectedOrder)
    {
        using var core = new CoreHarness("acme");
        core.Db.Connection.Answer = Answer;
        using var context = core.CreateContext("acme");
        var repository = new DapperRepository<ErrorLog>(NullLogger<DapperRepository<ErrorLog>>.Instance, new DapperWrapper(),
            new SqlQueryProvider<ErrorLog>(new EmbeddedResourceReader()), new SqlServerPolicies(), context);
        var service = new ErrorLogRpcService(repository, core.Mapper);
        // StartIndex 11 with PageSize 10 must give rows 11 through 20 (11 + 10 - 1). The
        // apostrophe in the search string checks that quotes are doubled inside the LIKE literal.
        var request = new ListErrorLogsRequest { Integration = "bridge", SearchString = "O'Neil", SortColumn = sortColumn, SortAscending = ascending, PageSize = 10, StartIndex = 11 };

        var response = await service.ListErrorLogs(request, new TestServerCallContext("acme"));

        // Commands are recorded in execution order, so index 0 is the page query and index 1 the
        // count query that follows it.
        var page = core.Db.Connection.Commands[0];
        Assert.Contains($"ROW_NUMBER() OVER (ORDER BY {expectedOrder})", page);
        Assert.Contains("WHERE RowNumber BETWEEN 11 AND 20", page);
        Assert.Contains("FROM spexp.ErrorLog WITH (NOLOCK)", page);
        Assert.Contains("[Integration] = 'bridge'", page);
        Assert.Contains("[InternalId] LIKE '%O''Neil%'", page);
        Assert.DoesNotContain("DROP", page);
        Assert.StartsWith("SELECT COUNT(*)", core.Db.Connection.Commands[1]);
        // TotalSize comes from the count query's single value, not from the number of rows in the
        // page.
        Assert.Equal(42, response.TotalSize);
        var log = Assert.Single(response.ErrorLogs);
        Assert.Equal(LogId.ToString(), log.Id);
        // The trailing spaces in the stored Description are trimmed, and the null InternalId
        // reaches the protobuf message as an empty string.
        Assert.Equal("Customer rejected", log.Description);
        Assert.Equal(string.Empty, log.InternalId);
        Assert.Equal(new DateTimeOffset(2024, 5, 1, 8, 0, 0, TimeSpan.Zero), log.Timestamp.ToDateTimeOffset());
    }

    [Fact]
    public async Task SaveAsync_WritesErrorLogsAndTokensThroughCoresEmbeddedSql()
    {
        using var core = new CoreHarness("acme");
        var newId = Guid.NewGuid();
        // Every command gets the same one-row Id table, so each insert reads back newId as its
        // generated key.
        core.Db.Connection.Answer = _ => { var t = new DataTable(); t.Columns.Add("Id", typeof(Guid)); t.Rows.Add(newId); return t; };
        using var context = core.CreateContext("acme");
        var reader = new EmbeddedResourceReader();
        var log = new ErrorLog { Description = "failed", Integration = "bridge" };
        var logs = new DapperRepository<ErrorLog>(NullLogger<DapperRepository<ErrorLog>>.Instance, new DapperWrapper(), new SqlQueryProvider<ErrorLog>(reader), new SqlServerPolicies(), context);
        var tokens = new DapperRepository<OAuthToken>(NullLogger<DapperRepository<OAuthToken>>.Instance, new DapperWrapper(), new SqlQueryProvider<OAuthToken>(reader), new SqlServerPolicies(), context);

        await logs.SaveAsync(log);
        await tokens.SaveAsync(new OAuthToken { Integration = "bridge", Token = "t", TokenType = OAuthTokenType.Access });

        // SaveAsync writes the key returned by the insert back onto the entity it was given.
        Assert.Equal(newId, log.Id);
        Assert.Contains("INSERT INTO [spexp].[ErrorLog]", core.Db.Connection.Commands[0]);
        Assert.Contains("INSERT INTO [spexp].[OAuthToken]", core.Db.Connection.Commands[1]);
    }
}
