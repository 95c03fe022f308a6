/*
 * Test doubles and builders for the Analytics Cloud tests, all set up for the single company
 * "acme". The tests build options with AC.Options and wrap them in a fixed Monitor, then hand a
 * StubHandler to AC.Ingress or to a client. The production code under test sends its HTTP calls
 * through that handler and its database work through FakeDapper or FakeRepository. Each of these
 * records what it received, and the tests later assert on those records. FakeConnectionFactory and
 * VersionLicenseManager fill the seams that CompanyContext needs, and OpenInitializer exposes two
 * protected parts of the initializer.
 */
using System.Data;
using System.Data.Common;
using System.Net;
using Dapper;
using Grpc.Core;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using MiveNia.Exporter.AnalyticsCloud;
using MiveNia.Exporter.AnalyticsCloud.EventExport.Clients;
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Configuration;
using MiveNia.Exporter.AnalyticsCloud.Validation;
using MiveNia.Exporter.Core;
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.Integrations;
using MiveNia.Exporter.Core.Licensing;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Utilities;
using StatusCode = MiveNia.Exporter.Core.StatusCode;

namespace MiveNia.Exporter.Tests.AnalyticsCloud;

/// <summary>Answers each request from a function of the request and its 1-based number; records the bodies.</summary>
internal sealed class StubHandler : HttpMessageHandler
{
    /// <summary>
    /// Receives the request and its 1-based number, so a reply can change by call order; JobTests
    /// answers n &lt; 3 with 200 and the third call with 400.
    /// </summary>
    private readonly Func<HttpRequestMessage, int, HttpResponseMessage> _respond;
    /// <summary>
    /// Bodies are kept as strings, null when the request has no content, so tests can parse the
    /// JSON that was sent.
    /// </summary>
    public List<(HttpRequestMessage Request, string Body)> Requests { get; } = new();

    public StubHandler(Func<HttpRequestMessage, int, HttpResponseMessage> respond) => _respond = respond;

    /// <summary>
    /// Every request gets a 200 with the same JSON body; the default "{}" is an empty object.
    /// </summary>
    public static StubHandler Ok(string json = "{}") => new((_, _) => Reply(HttpStatusCode.OK, json));

    public static HttpResponseMessage Reply(HttpStatusCode code, string json) => new(code) { Content = new StringContent(json) };

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The body is read here, at send time, so the recorded string reflects exactly what was
        // posted.
        var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
        Requests.Add((request, body));
        // Count is taken after the Add, which makes the first call number 1. If _respond throws,
        // the request is already recorded and the exception reaches the caller, which is how the
        // connection-failure test simulates an unknown host.
        return _respond(request, Requests.Count);
    }
}

internal sealed class HandlerClientFactory(HttpMessageHandler handler) : IHttpClientFactory
{
    /// <summary>
    /// disposeHandler is false, so disposing a client made here leaves the shared handler and its
    /// Requests usable. Every client name gets the same handler.
    /// </summary>
    public HttpClient CreateClient(string name) => new(handler, false);
}

/// <summary>
/// Returns the same value for every name and never calls a change listener; OnChange returns null
/// instead of a registration.
/// </summary>
internal sealed class Monitor<T>(T value) : IOptionsMonitor<T>
{
    public T CurrentValue => value;
    public T Get(string name) => value;
    public IDisposable OnChange(Action<T, string> listener) => null;
}

/// <summary>Hands out unopened connections; no query ever reaches them.</summary>
internal sealed class FakeConnectionFactory : IDbConnectionFactory
{
    /// <summary>
    /// The connection string is ignored and the SqlConnection is never opened, so any query must be
    /// answered by FakeDapper rather than by a server.
    /// </summary>
    public DbConnection OpenConnection(string connectionString) => new SqlConnection();
    public Task<DbConnection> OpenConnectionAsync(string connectionString, CancellationToken cancellationToken = default) => Task.FromResult<DbConnection>(new SqlConnection());
}

/// <summary>Answers queries with rows chosen by result type; records every call.</summary>
internal sealed class FakeDapper : IDapperWrapper
{
    /// <summary>
    /// Rows are chosen only by the result type T, whatever the SQL or parameters, and every query
    /// for that type gets them. Cast&lt;T&gt; throws if the function returns objects of another
    /// type. The default gives no rows.
    /// </summary>
    public Func<Type, IEnumerable<object>> Rows { get; set; } = _ => Array.Empty<object>();
    public List<(string Sql, IDictionary<string, object> Parameters)> Queries { get; } = new();
    public List<(string Sql, IDictionary<string, object> Parameters)> Executes { get; } = new();

    public Task<IEnumerable<T>> QueryAsync<T>(IDbConnection cnn, string sql, IDictionary<string, object> parameters = null, int commandTimeoutSeconds = 30, CancellationToken cancellationToken = default)
    {
        Queries.Add((sql, parameters));
        // Each call runs the Rows function again, so a lazy Select produces fresh objects on every
        // query.
        return Task.FromResult(Rows(typeof(T)).Cast<T>().ToList().AsEnumerable());
    }

    public Task<int> ExecuteAsync(IDbConnection cnn, string sql, IDictionary<string, object> parameters = null, int commandTimeoutSeconds = 30, CancellationToken cancellationToken = default)
    {
        Executes.Add((sql, parameters));
        // Every execute reports one affected row.
        return Task.FromResult(1);
    }

    /// <summary>
    /// Goes through QueryAsync, so the call is recorded in Queries; Single throws unless exactly
    /// one row comes back.
    /// </summary>
    public async Task<T> QuerySingleAsync<T>(IDbConnection cnn, string sql, IDictionary<string, object> parameters = null, int commandTimeoutSeconds = 30, CancellationToken cancellationToken = default) =>
        (await QueryAsync<T>(cnn, sql, parameters)).Single();

    /// <summary>
    /// Gives default(T), for example null for a class, when the type has no rows.
    /// </summary>
    public async Task<T> QueryFirstOrDefaultAsync<T>(IDbConnection cnn, string sql, IDictionary<string, object> parameters = null, int commandTimeoutSeconds = 30, CancellationToken cancellationToken = default) =>
        (await QueryAsync<T>(cnn, sql, parameters)).FirstOrDefault();

    /// <summary>
    /// The CommandDefinition overloads throw, so a test fails at once if the code under test uses
    /// them.
    /// </summary>
    public Task<IEnumerable<T>> QueryAsync<T>(IDbConnection cnn, CommandDefinition command) => throw new NotSupportedException();
    public Task<int> ExecuteAsync(IDbConnection cnn, CommandDefinition command) => throw new NotSupportedException();
    public Task<T> QuerySingleAsync<T>(IDbConnection cnn, CommandDefinition command) => throw new NotSupportedException();
    public Task<T> QueryFirstOrDefaultAsync<T>(IDbConnection cnn, CommandDefinition command) => throw new NotSupportedException();
}

/// <summary>Keeps rows in a list: pages by row number, saves by the row's Guid id.</summary>
internal sealed class FakeRepository<T> : IRepository<T>
{
    public List<T> Rows { get; } = new();
    /// <summary>
    /// Records each page request, so tests can check the ordering column and the paging sequence.
    /// </summary>
    public List<(string OrderBy, int PageSize, int StartIndex)> Pages { get; } = new();

    /// <summary>
    /// startIndex is 1-based and the filter is ignored. With 5 rows, pageSize 2 and startIndex 3,
    /// the page holds rows 3 and 4. A startIndex of 0 gives Skip(-1), which LINQ treats as Skip(0).
    /// </summary>
    public Task<List<T>> ReadPageAsync(SqlWhere sqlw, string orderBy, int pageSize, int startIndex, IDbConnection connection = null, CancellationToken cancellationToken = default)
    {
        Pages.Add((orderBy, pageSize, startIndex));
        return Task.FromResult(Rows.Skip(startIndex - 1).Take(pageSize).ToList());
    }

    /// <summary>
    /// Upsert by Id: any row with the same Id is removed and the entity is appended, so a saved row
    /// moves to the end and Ids stay unique. T must implement IGuidId, or the cast throws
    /// InvalidCastException.
    /// </summary>
    public Task SaveAsync(T entity, IDbConnection connection = null, CancellationToken cancellationToken = default)
    {
        var id = ((MiveNia.Exporter.Core.Models.IGuidId)entity).Id;
        Rows.RemoveAll(z => ((MiveNia.Exporter.Core.Models.IGuidId)z).Id == id);
        Rows.Add(entity);
        return Task.CompletedTask;
    }

    public Task<List<T>> ReadAsync(SqlWhere sqlw, string orderBy = null, IDbConnection connection = null, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    public IAsyncEnumerable<T> ReadAllAsync(IDbConnection connection = null, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    public IAsyncEnumerable<T> ReadAsAsyncEnumerableAsync(SqlWhere sqlw, IDbConnection connection = null, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    public IAsyncEnumerable<T> ReadRawSqlAsAsyncEnumerableAsync(Dictionary<string, object> parameters, IDbConnection connection = null, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    public Task<int> GetCountAsync(SqlWhere sqlw, IDbConnection connection = null, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    public Task BulkSaveAsync(List<T> entities, IDbConnection connection = null, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    public Task DeleteAsync(T entity, IDbConnection connection = null, CancellationToken cancellationToken = default) => throw new NotSupportedException();
}

/// <summary>The licence seam, here only as the source of the GP and SQL Server versions.</summary>
internal sealed class VersionLicenseManager : ILicenseManager
{
    /// <summary>
    /// Reports no licence, and Refresh does nothing. The fixed versions "18.4" and "15.0" are the
    /// values the watchdog test expects in its ping.
    /// </summary>
    public Task<bool> IsLicensedAsync(string companyName, string integrationId, CancellationToken cancellationToken = default) => Task.FromResult(false);
    public void Refresh(string companyName = null) { }
    public Task<string> GetGpVersion(string companyName, CancellationToken cancellationToken = default) => Task.FromResult("18.4");
    public Task<string> GetSqlServerVersion(string companyName, CancellationToken cancellationToken = default) => Task.FromResult("15.0");
}

/// <summary>
/// A minimal gRPC server context: the deadline is DateTime.MaxValue and the token is
/// CancellationToken.None, so calls made with it never time out or get cancelled. The
/// authentication context is null.
/// </summary>
internal sealed class TestCallContext : ServerCallContext
{
    protected override string MethodCore => "test";
    protected override string HostCore => "localhost";
    protected override string PeerCore => "test";
    protected override DateTime DeadlineCore => DateTime.MaxValue;
    protected override Metadata RequestHeadersCore { get; } = new();
    protected override CancellationToken CancellationTokenCore => CancellationToken.None;
    protected override Metadata ResponseTrailersCore { get; } = new();
    protected override Status StatusCore { get; set; }
    protected override WriteOptions WriteOptionsCore { get; set; }
    protected override AuthContext AuthContextCore => null;
    protected override ContextPropagationToken CreatePropagationTokenCore(ContextPropagationOptions options) => null;
    protected override Task WriteResponseHeadersAsyncCore(Metadata responseHeaders) => Task.CompletedTask;
}

/// <summary>The initializer with its authentication probe and status opened to tests.</summary>
internal sealed class OpenInitializer(IOptionsMonitor<AnalyticsCloudOptionsDictionary> options, IEventIngressClientFactory ingress, IValidationReportService reports = null)
    : AnalyticsCloudInitializer(NullLogger<IntegrationInitializer>.Instance, null, null, null, null, options, null, ingress, reports)
{
    /// <summary>
    /// Exposes the protected authentication refresh, so tests can run it directly for one company.
    /// </summary>
    public Task<OperationResult<StatusCode>> Probe(string companyName) => RefreshAuthenticationImplAsync(companyName);
    /// <summary>
    /// Writes straight into the base's status map and replaces any entry for that company. Tests
    /// use it to put a company in Ok without a real start-up.
    /// </summary>
    public void SetStatus(string companyName, StatusCode code) => _statuses[companyName] = new InitializationStatus(code);
}

internal static class AC
{
    /// <summary>
    /// The only key in every dictionary these helpers build, so any other company name finds no
    /// options.
    /// </summary>
    public const string Company = "acme";

    /// <summary>
    /// Each call makes a new Guid. The default batch size of 2 splits 5 events into 2, 2 and 1.
    /// ApiUrl ends in a slash, and the tests expect request URLs such as ApiUrl plus
    /// "api/exporter/events/".
    /// </summary>
    public static AnalyticsCloudOptions Options(int batchSize = 2) => new()
    {
        Id = Guid.NewGuid(), Token = "tok", CompanyId = "co", ApiUrl = "https://ac.test/", ApiBatchSize = batchSize,
    };

    public static Monitor<AnalyticsCloudOptionsDictionary> Monitor(AnalyticsCloudOptions options) => new(new() { [Company] = options });

    /// <summary>
    /// The connection string is never used, because FakeConnectionFactory ignores it.
    /// </summary>
    public static Monitor<CompanyOptionsDictionary> Companies() => new(new() { [Company] = new CompanyOptions { ConnectionString = "Server=none" } });

    /// <summary>
    /// Reads resources from the assembly that holds AnalyticsCloudInitializer, so the SQL the tests
    /// inspect is the SQL built into the production assembly.
    /// </summary>
    public static EmbeddedResourceReader Reader() => new(new[] { typeof(AnalyticsCloudInitializer).Assembly }, new());

    public static AnalyticsCloudContext Context(IOptionsMonitor<AnalyticsCloudOptionsDictionary> options)
    {
        // Uses VersionLicenseManager, so the company's GP and SQL Server versions come out as 18.4
        // and 15.0. The context is initialized for "acme" before it is wrapped.
        var company = new CompanyContext(NullLogger<CompanyContext>.Instance, Companies(), new FakeConnectionFactory(), new VersionLicenseManager());
        company.Initialize(Company);
        return new AnalyticsCloudContext(company, options);
    }

    /// <summary>
    /// The real ingress factory, but every client it creates sends through the given handler.
    /// </summary>
    public static EventIngressClientFactory Ingress(HttpMessageHandler handler, IOptionsMonitor<AnalyticsCloudOptionsDictionary> options) =>
        new(new HandlerClientFactory(handler), NullLoggerFactory.Instance, options);
}
