/*
 * Builds the Bridge's service container for one configured company from in-memory settings,
 * keeping the real bootstrapper registrations and swapping in doubles for repositories, database
 * connections, the Quartz scheduler factory and the outgoing HTTP handler. Tests create the
 * harness, seed data through the shared in-memory store or StoreToken, set the fake handler's
 * responder, then resolve services from a company-bound scope. All repositories read and write one
 * MemoryStore, which records every filter and save so tests can assert on them. The fake handler
 * records each request together with its body, and Dispose shuts down the harness's own scheduler
 * before disposing the container.
 */
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using Grpc.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MiveNia.Exporter.Bridge;
using MiveNia.Exporter.Bridge.Repositories;
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.FluentMigrator;
using MiveNia.Exporter.Core.Licensing;
using MiveNia.Exporter.Core.Licensing.Atlas;
using MiveNia.Exporter.Core.OAuth;
using MiveNia.Exporter.Core.OAuth.Models;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Utilities;
using Quartz;
using Quartz.Impl;

namespace MiveNia.Exporter.Tests.Bridge;

/// <summary>
/// The Bridge's services as the bootstrapper registers them, for company "acme", with doubles only
/// for the database (repositories, connections), the scheduler factory and Business Central's HTTP.
/// </summary>
internal sealed class BridgeHarness : IDisposable
{
    public const string Company = "acme";
    /// <summary>
    /// Tests use this as the token endpoint for tenant-1 when picking recorded requests with
    /// BodiesTo.
    /// </summary>
    public const string TokenUrl = "https://login.microsoftonline.com/tenant-1/oauth2/v2.0/token";
    /// <summary>
    /// The API root follows the configured tenant and environment; tests compare request URIs
    /// against it plus a relative path.
    /// </summary>
    public const string ApiRoot = "https://api.businesscentral.dynamics.com/v2.0/tenant-1/Production/api/miveNia/apiConnector/v1.0/";

    public FakeHttpHandler Http { get; } = new();
    public MemoryStore Db { get; } = new();
    public IScheduler Scheduler { get; }
    public ServiceProvider Provider { get; }

    public BridgeHarness()
    {
        // BatchSize 2 keeps batches small so tests can reach splitting with few rows; the keys sit
        // under the company name as a section key.
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Companies:acme:ConnectionString"] = "Server=none;Database=TWO",
            ["BridgeOptions:acme:TenantId"] = "tenant-1",
            ["BridgeOptions:acme:Environment"] = "Production",
            ["BridgeOptions:acme:CompanyId"] = "c0",
            ["BridgeOptions:acme:ClientId"] = "client-1",
            ["BridgeOptions:acme:ClientSecret"] = "secret-1",
            ["BridgeOptions:acme:BatchSize"] = "2",
            ["BridgeOptions:acme:StartDate"] = "2025-01-01",
        }).Build();

        // Quartz logs through a process-wide factory, which an earlier test's container may have disposed.
        global::Quartz.Logging.LogContext.SetCurrentLogProvider(Microsoft.Extensions.Logging.Abstractions.NullLoggerFactory.Instance);
        // A fresh instance name per harness gives each one its own scheduler in Quartz's
        // process-wide repository; one worker thread keeps job runs sequential.
        Scheduler = new StdSchedulerFactory(new NameValueCollection
        {
            ["quartz.scheduler.instanceName"] = Guid.NewGuid().ToString(),
            ["quartz.threadPool.threadCount"] = "1",
        }).GetScheduler().GetAwaiter().GetResult();

        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IConfiguration>(configuration);
        // The bootstrapper registers the Bridge's own services; Core's services follow below
        // because this container has no Core bootstrapper.
        new BridgeServiceBootstrapper(configuration).ConfigureServices(services);

        // Core's services the Bridge uses, registered as Core registers them.
        services.Configure<CompanyOptionsDictionary>(configuration.GetSection("Companies"));
        // One CompanyContext per scope serves both interfaces, so initializing it through the
        // initializer is visible to everything that reads ICompanyContext in the same scope.
        services.AddScoped<CompanyContext>();
        services.AddScoped<ICompanyContext>(ctx => ctx.GetRequiredService<CompanyContext>());
        services.AddScoped<ICompanyContextInitializer>(ctx => ctx.GetRequiredService<CompanyContext>());
        services.AddSingleton<ICompanyContextFactory, CompanyContextFactory>();
        services.AddSingleton<IDateTimeOffsetProvider, DateTimeOffsetProvider>();
        services.AddScoped<IAccessTokenCache, AccessTokenCache>();
        services.AddSingleton<IMigrationRunnerFactory, MigrationRunnerFactory>();
        services.AddSingleton<ILicenseManager, AtlasLicenseManager>();
        services.AddSingleton<LicensingRetryPolicy>();

        // Doubles.
        services.AddSingleton(Db);
        services.AddSingleton<IDbConnectionFactory, NoServerConnectionFactory>();
        // Open generic registrations: each closed repository type is a MemoryRepository over the
        // store's table for that entity.
        services.AddSingleton(typeof(IRepository<>), typeof(MemoryRepository<>));
        services.AddSingleton(typeof(IEntityMapRepository<>), typeof(MemoryRepository<>));
        services.AddSingleton<IRepositoryFactory, MemoryRepositoryFactory>();
        services.AddSingleton<ISchedulerFactory>(new OneSchedulerFactory(Scheduler));
        // The named client for the integration uses the fake handler as its primary handler, so
        // every Business Central and token request is recorded and answered by Respond.
        services.AddHttpClient(Integration.Id).ConfigurePrimaryHttpMessageHandler(() => Http);

        Provider = services.BuildServiceProvider();
    }

    /// <summary>
    /// A request scope bound to company "acme", as the gRPC interceptor and job factory bind them.
    /// </summary>
    public IServiceScope Scope()
    {
        var scope = Provider.CreateScope();
        // Binding the company before handing out the scope is required: scoped services resolved
        // later read the company from this context.
        scope.ServiceProvider.GetRequiredService<ICompanyContextInitializer>().Initialize(Company);
        return scope;
    }

    /// <summary>
    /// The row is tagged with the "bridge" integration so that token lookups filtering on
    /// integration and type find it.
    /// </summary>
    public void StoreToken(OAuthTokenType type, string token) =>
        Db.Table<OAuthToken>().Rows.Add(new OAuthToken { Id = Guid.NewGuid(), Integration = "bridge", TokenType = type, Token = token });

    public void Dispose()
    {
        // The scheduler is shut down first so no job is still running while the container's
        // services are disposed.
        Scheduler.Shutdown().GetAwaiter().GetResult();
        Provider.Dispose();
    }
}

/// <summary>
/// Answers requests with <see cref="Respond"/> and records each request with its body.
/// </summary>
internal sealed class FakeHttpHandler : HttpMessageHandler
{
    /// <summary>
    /// Filled by SendAsync under a lock on this list.
    /// </summary>
    public List<(HttpRequestMessage Request, string Body)> Requests { get; } = new();

    /// <summary>
    /// Until a test sets a responder, every request gets 404 with an empty JSON body.
    /// </summary>
    public Func<HttpRequestMessage, string, HttpResponseMessage> Respond { get; set; } = (_, _) => Json(HttpStatusCode.NotFound, "");

    /// <summary>
    /// Matches by prefix of the absolute URI, so a root URL also selects requests to paths under
    /// it.
    /// </summary>
    public IEnumerable<string> BodiesTo(string url) => Requests.Where(r => r.Request.RequestUri!.AbsoluteUri.StartsWith(url)).Select(r => r.Body);

    public static HttpResponseMessage Json(HttpStatusCode status, string json) =>
        new(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

    /// <summary>
    /// A token response with a one-hour expiry in the shape the token client parses.
    /// </summary>
    public static HttpResponseMessage Token(string access, string refresh) =>
        Json(HttpStatusCode.OK, $"{{\"access_token\":\"{access}\",\"refresh_token\":\"{refresh}\",\"expires_in\":3600}}");

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The body is read before recording, because content may not be readable again once the
        // sender disposes the request.
        var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
        // Requests may be sent concurrently, and List is not thread-safe.
        lock (Requests)
        {
            Requests.Add((request, body));
        }
        return Respond(request, body);
    }
}

/// <summary>
/// The rows and writes of each entity type.
/// </summary>
internal sealed class MemoryStore
{
    /// <summary>
    /// One table per entity type; GetOrAdd makes each repository of the same type share the same
    /// table.
    /// </summary>
    private readonly ConcurrentDictionary<Type, object> _tables = new();

    public MemoryTable<T> Table<T>() => (MemoryTable<T>)_tables.GetOrAdd(typeof(T), _ => new MemoryTable<T>());
}

/// <summary>
/// Rows is what reads filter; Reads records each filter passed, Saved each single save, and
/// BulkSaved one copy per bulk batch.
/// </summary>
internal sealed class MemoryTable<T>
{
    public List<T> Rows { get; } = new();
    public List<SqlWhere> Reads { get; } = new();
    public List<T> Saved { get; } = new();
    public List<List<T>> BulkSaved { get; } = new();
}

/// <summary>
/// Repository over <see cref="MemoryStore"/>; of a filter it applies the "=" terms and records
/// the whole filter.
/// </summary>
internal sealed class MemoryRepository<T> : IEntityMapRepository<T> where T : class
{
    private readonly MemoryTable<T> _table;

    public MemoryRepository(MemoryStore store) => _table = store.Table<T>();

    /// <summary>
    /// Records the filter, then returns the rows that pass Matches, both under the table lock.
    /// </summary>
    public Task<List<T>> ReadAsync(SqlWhere sqlw, string orderBy = null, IDbConnection connection = null, CancellationToken cancellationToken = default)
    {
        lock (_table)
        {
            _table.Reads.Add(sqlw);
            return Task.FromResult(_table.Rows.Where(row => Matches(row, sqlw)).ToList());
        }
    }

    public async IAsyncEnumerable<T> ReadAsAsyncEnumerableAsync(SqlWhere sqlw, IDbConnection connection = null, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        foreach (var row in await ReadAsync(sqlw, cancellationToken: cancellationToken))
        {
            yield return row;
        }
    }

    public IAsyncEnumerable<T> ReadAllAsync(IDbConnection connection = null, CancellationToken cancellationToken = default) =>
        ReadAsAsyncEnumerableAsync(null, connection, cancellationToken);

    /// <summary>
    /// Every save is logged in Saved, but an entity already in Rows is not added again, so saving
    /// an updated row twice leaves one row.
    /// </summary>
    public Task SaveAsync(T entity, IDbConnection connection = null, CancellationToken cancellationToken = default)
    {
        lock (_table)
        {
            _table.Saved.Add(entity);
            if (!_table.Rows.Contains(entity))
            {
                _table.Rows.Add(entity);
            }
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Only records a copy of the batch; Rows is not changed, so later reads do not see bulk-saved
    /// entities. The copy keeps the record fixed if the caller later changes its list.
    /// </summary>
    public Task BulkSaveAsync(List<T> entities, IDbConnection connection = null, CancellationToken cancellationToken = default)
    {
        lock (_table)
        {
            _table.BulkSaved.Add(entities.ToList());
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// These members throw, so a test fails at once if code under test reaches them.
    /// </summary>
    public Task<List<T>> ReadPageAsync(SqlWhere sqlw, string orderBy, int pageSize, int startIndex, IDbConnection connection = null, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    public IAsyncEnumerable<T> ReadRawSqlAsAsyncEnumerableAsync(Dictionary<string, object> parameters, IDbConnection connection = null, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    public Task<int> GetCountAsync(SqlWhere sqlw, IDbConnection connection = null, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    public Task DeleteAsync(T entity, IDbConnection connection = null, CancellationToken cancellationToken = default) => throw new NotSupportedException();

    /// <summary>
    /// Null or empty filters keep every row, AND terms must both pass, "=" terms compare the named
    /// property as text, and any other operator keeps the row. For example, a filter Integration =
    /// "bridge" AND TokenType = Access keeps a row only if both properties match.
    /// </summary>
    private static bool Matches(object row, SqlWhere where)
    {
        if (where == null || where.IsEmpty)
        {
            return true;
        }
        if (where.OP == "AND")
        {
            return Matches(row, where.LS) && Matches(row, where.RS);
        }
        if (where.OP == "=" && where.LS?.ColumnName is { } column)
        {
            // The property is looked up by the filter's column name, so it must exist on the
            // entity or the ! throws.
            return Text(row.GetType().GetProperty(column)!.GetValue(row)) == Text(where.RS.Val);
        }
        return true;
    }

    /// <summary>
    /// Enums become their integer text, so an enum property matches a filter value given either as
    /// the enum or as its number.
    /// </summary>
    private static string Text(object value) => value is Enum e ? Convert.ToInt32(e).ToString() : value?.ToString();
}

internal sealed class MemoryRepositoryFactory : IRepositoryFactory
{
    private readonly MemoryStore _store;

    public MemoryRepositoryFactory(MemoryStore store) => _store = store;

    /// <summary>
    /// The company name is ignored: every company reads the same store.
    /// </summary>
    public IRepository<T> Create<T>(string companyName) where T : class => new MemoryRepository<T>(_store);
}

/// <summary>
/// No SQL Server here: connections open to nothing.
/// </summary>
internal sealed class NoServerConnectionFactory : IDbConnectionFactory
{
    public DbConnection OpenConnection(string connectionString) => null;

    public Task<DbConnection> OpenConnectionAsync(string connectionString, CancellationToken cancellationToken = default) => Task.FromResult<DbConnection>(null);
}

/// <summary>
/// Hands back the harness scheduler for any name, so services that look up a scheduler all share
/// the one a test can inspect.
/// </summary>
internal sealed class OneSchedulerFactory : ISchedulerFactory
{
    private readonly IScheduler _scheduler;

    public OneSchedulerFactory(IScheduler scheduler) => _scheduler = scheduler;

    public Task<IReadOnlyList<IScheduler>> GetAllSchedulers(CancellationToken cancellationToken = default) => Task.FromResult<IReadOnlyList<IScheduler>>(new[] { _scheduler });
    public Task<IScheduler> GetScheduler(CancellationToken cancellationToken = default) => Task.FromResult(_scheduler);
    public Task<IScheduler> GetScheduler(string schedName, CancellationToken cancellationToken = default) => Task.FromResult(_scheduler);
}

/// <summary>
/// A minimal server call context for calling gRPC service methods directly: empty request headers,
/// no deadline and a token that never cancels.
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
    protected override ContextPropagationToken CreatePropagationTokenCore(ContextPropagationOptions options) => throw new NotSupportedException();
    protected override Task WriteResponseHeadersAsyncCore(Metadata responseHeaders) => Task.CompletedTask;
}
