/*
 * Unit tests for SQL helpers. They cover chaining on SqlWhere and the paged load queries that
 * SqlQueryProvider builds from OrderBy and Key attributes. They also cover how the
 * connection-string protocol resolver probes and disposes connections, and how the
 * reader-to-async-enumerable extension disposes the reader when iteration stops early.
 */
using System.Data;
using System.Data.Common;
using Microsoft.Extensions.Logging.Abstractions;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Sql.Attributes;
using MiveNia.Exporter.Core.Utilities;
using NSubstitute;
using Xunit;

namespace MiveNia.Exporter.Tests.Core;

public class SqlTests
{
    /// <summary>
    /// The OrderBy index sets the sort position. Total (index 0, descending) comes first, then
    /// Customer (index 1, ascending), then the Id key as the final tiebreaker.
    /// </summary>
    public class Invoice
    {
        [Key]
        public int Id { get; set; }

        [OrderBy(1, Sort.Asc)]
        public string Customer { get; set; }

        [OrderBy(0, Sort.Desc)]
        public decimal Total { get; set; }
    }

    [Fact]
    public void Or_OnEmptyFilter_KeepsChainedConditions()
    {
        var sqlw = new SqlWhere();
        // Or on an empty SqlWhere must keep its first condition rather than starting with a
        // dangling OR.
        sqlw.Or(new SqlWhere("Name", "=", "a")).Or("Name", "=", "b");

        Assert.Equal("[Name] = 'a' OR [Name] = 'b'", sqlw.ToString());
    }

    [Fact]
    public async Task PagedLoad_SortsByDeclaredOrder()
    {
        var query = await new SqlQueryProvider<Invoice>(new EmbeddedResourceReader()).GetPagedLoadQueryAsync(10);

        // The sort follows the attribute indexes, not the declaration order of the properties.
        Assert.EndsWith("ORDER BY Total Desc, Customer Asc, Id", query.Sql);
    }

    [Fact]
    public async Task PagedLoad_SeeksBelowLastRowOnDescendingColumn()
    {
        var provider = new SqlQueryProvider<Invoice>(new EmbeddedResourceReader());

        var first = await provider.GetPagedLoadQueryAsync(10);
        // The second page is given the last row of the previous page. The first page has no
        // previous row, so its parameters are null.
        var next = await provider.GetPagedLoadQueryAsync(10, new Invoice { Id = 7, Customer = "Acme", Total = 50m });

        // On a descending column the next page seeks strictly smaller values. The IS NULL branch
        // lets the first page, whose parameter is null, match every row.
        Assert.Contains("(Total < @Total OR @Total IS NULL)", next.Sql);
        Assert.Null(first.Parameters["@Total"]);
        Assert.Equal(50m, next.Parameters["@Total"]);
    }

    [Fact]
    public async Task GetProtocol_DisposesTheProbeConnection()
    {
        var factory = new FakeDbConnectionFactory();
        var disposed = false;
        factory.Connection.Disposed += (_, _) => disposed = true;
        var resolver = new ConnectionStringProtocolResolver(NullLogger<ConnectionStringProtocolResolver>.Instance, factory);

        // The resolver reports tcp for this string and must dispose the connection it opened to
        // probe it.
        Assert.Equal("tcp", await resolver.GetProtocolAsync("Server=gp;Database=TWO"));
        Assert.True(disposed);
    }

    [Fact]
    public async Task GetProtocol_TriesNextProtocolWhenServerRefuses()
    {
        var factory = Substitute.For<IDbConnectionFactory>();
        // The substitute forwards each call to a real SqlConnectionFactory, so actual connection
        // attempts happen while the arguments are still recorded.
        factory.OpenConnectionAsync(default, default).ReturnsForAnyArgs(call => new SqlConnectionFactory().OpenConnectionAsync(call.ArgAt<string>(0), call.ArgAt<CancellationToken>(1)));
        var resolver = new ConnectionStringProtocolResolver(NullLogger<ConnectionStringProtocolResolver>.Instance, factory);

        // Nothing listens on port 1, so the tcp attempt is refused rather than timed out.
        await resolver.GetProtocolAsync("Server=127.0.0.1,1;Database=TWO;User ID=sa;Password=x;Connect Timeout=1");

        // After the refused tcp attempt, the resolver must retry the same server with the np:
        // prefix.
        await factory.Received().OpenConnectionAsync(Arg.Is<string>(s => s.Contains("np:127.0.0.1,1")), Arg.Any<CancellationToken>());
    }

    [Fact]
    public async Task ToAsyncEnumerable_DisposesReaderWhenCallerStopsEarly()
    {
        var table = new DataTable();
        table.Columns.Add("Id", typeof(int));
        table.Rows.Add(1);
        table.Rows.Add(2);
        DbDataReader reader = table.CreateDataReader();

        // disposeReader is true, and breaking after the first row ends the iterator early, which
        // must still close the reader.
        await foreach (var id in reader.ToAsyncEnumerable<int>(disposeReader: true))
        {
            break;
        }

        Assert.True(reader.IsClosed);
    }
}
