/*
 * Provides the test doubles and the CoreHarness used by the core tests. The connection factory
 * hands out one open FakeDbConnection that records each command text. The migration factory
 * returns proxy runners that record each method called and can be made to throw. The scheduler
 * factory owns one in-memory Quartz scheduler, and the licence manager answers a settable flag.
 * CoreHarness builds configuration from per-company connection strings, optionally layered with
 * the JSON settings file and an extra provider. It wires the real CompanyInitializer and a
 * TestIntegration onto these doubles, which share one options monitor.
 */
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Reflection;
using AutoMapper;
using FluentMigrator.Runner;
using Grpc.Core;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting.Internal;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using MiveNia.Exporter.Core;
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.Configuration.Json;
using MiveNia.Exporter.Core.Configuration.Registry;
using MiveNia.Exporter.Core.Configuration.Sql;
using MiveNia.Exporter.Core.FluentMigrator;
using MiveNia.Exporter.Core.Integrations;
using MiveNia.Exporter.Core.Licensing;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Utilities;
using Quartz;
using Quartz.Impl;
using StatusCode = MiveNia.Exporter.Core.StatusCode;

namespace MiveNia.Exporter.Tests.Core;

/// <summary>An open connection that records each command and answers it from <see cref="Answer"/>.</summary>
public sealed class FakeDbConnection : DbConnection
{
    /// <summary>
    /// Holds every command text executed through this connection, in order, whichever command
    /// object ran it.
    /// </summary>
    public List<string> Commands { get; } = new();
    /// <summary>
    /// Maps command text to the rows a reader returns; by default this is an empty table with no
    /// columns.
    /// </summary>
    public Func<string, DataTable> Answer { get; set; } = _ => new DataTable();
    public override string ConnectionString { get; set; } = string.Empty;
    public override string Database => "fake";
    public override string DataSource => "fake";
    public override string ServerVersion => "16.0";
    /// <summary>
    /// Open and Close do nothing, so State reads Open at all times.
    /// </summary>
    public override ConnectionState State => ConnectionState.Open;
    /// <summary>
    /// Code that starts a transaction on this connection gets NotSupportedException.
    /// </summary>
    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new NotSupportedException();
    public override void ChangeDatabase(string databaseName) { }
    public override void Close() { }
    public override void Open() { }
    protected override DbCommand CreateDbCommand() => new FakeDbCommand(this);

    private sealed class FakeDbCommand : DbCommand
    {
        private readonly FakeDbConnection _connection;
        /// <summary>
        /// A SqlCommand is kept only for its Parameters collection, which serves as this command's
        /// parameter collection.
        /// </summary>
        private readonly SqlCommand _parameters = new();
        public FakeDbCommand(FakeDbConnection connection) => _connection = connection;
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        /// <summary>
        /// The setter ignores assignments, so the command stays tied to the fake connection.
        /// </summary>
        protected override DbConnection DbConnection { get => _connection; set { } }
        protected override DbParameterCollection DbParameterCollection => _parameters.Parameters;
        protected override DbTransaction DbTransaction { get; set; }
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new SqlParameter();
        /// <summary>
        /// Non-query and scalar calls record the text and return 1, whatever the SQL.
        /// </summary>
        public override int ExecuteNonQuery() { _connection.Commands.Add(CommandText); return 1; }
        public override object ExecuteScalar() { _connection.Commands.Add(CommandText); return 1; }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            _connection.Commands.Add(CommandText);
            // The reader is built from whatever table Answer gives for this exact text.
            return _connection.Answer(CommandText).CreateDataReader();
        }
    }
}

/// <summary>Opens <see cref="Connection"/>, or throws when <see cref="Fail"/> is set.</summary>
public sealed class FakeDbConnectionFactory : IDbConnectionFactory
{
    /// <summary>
    /// The same instance is returned on every open, so commands from all callers collect in one
    /// list.
    /// </summary>
    public FakeDbConnection Connection { get; } = new();
    public bool Fail { get; set; }
    public List<string> ConnectionStrings { get; } = new();
    public DbConnection OpenConnection(string connectionString)
    {
        // The string is recorded before the Fail check, so failed attempts are listed too.
        ConnectionStrings.Add(connectionString);
        return Fail ? throw new InvalidOperationException("no server") : Connection;
    }
    /// <summary>
    /// When Fail is set, the exception leaves this call directly rather than inside a returned
    /// task.
    /// </summary>
    public Task<DbConnection> OpenConnectionAsync(string connectionString, CancellationToken cancellationToken = default) => Task.FromResult(OpenConnection(connectionString));
}

/// <summary>Records migration runner calls; every call throws <see cref="Throw"/> when set.</summary>
public sealed class FakeMigrationRunnerFactory : IMigrationRunnerFactory
{
    /// <summary>
    /// Holds the IMigrationRunner method names invoked across all runners from this factory, such
    /// as MigrateUp or RollbackToVersion, in call order.
    /// </summary>
    public List<string> Calls { get; } = new();
    public Exception Throw { get; set; }

    /// <summary>
    /// The connection string and tags are ignored, and each call returns a new proxy that reports
    /// back to this factory.
    /// </summary>
    public IMigrationRunner CreateRunner(string connectionString, params string[] tags)
    {
        // DispatchProxy.Create makes a type that derives from RunnerProxy and implements
        // IMigrationRunner; casting through object reaches that base so Owner can be set.
        var runner = DispatchProxy.Create<IMigrationRunner, RunnerProxy>();
        ((RunnerProxy)(object)runner).Owner = this;
        return runner;
    }

    public class RunnerProxy : DispatchProxy
    {
        public FakeMigrationRunnerFactory Owner { get; set; }

        /// <summary>
        /// Every interface member arrives here. The name is recorded first, then Throw is raised if
        /// it is set; otherwise null is returned.
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Owner.Calls.Add(targetMethod.Name);
            return Owner.Throw != null ? throw Owner.Throw : null;
        }
    }
}

/// <summary>Hands out one in-memory Quartz scheduler of its own.</summary>
public sealed class TestSchedulerFactory : ISchedulerFactory, IDisposable
{
    /// <summary>
    /// Created once with the factory; every GetScheduler overload, whatever name it is given,
    /// returns this same instance.
    /// </summary>
    public IScheduler Scheduler { get; } = NewScheduler();

    private static IScheduler NewScheduler()
    {
        // Quartz logs through a process-wide factory, which an earlier test's container may have disposed.
        global::Quartz.Logging.LogContext.SetCurrentLogProvider(Microsoft.Extensions.Logging.Abstractions.NullLoggerFactory.Instance);
        // A fresh instance name per factory keeps StdSchedulerFactory from handing back another
        // test's scheduler from its process-wide repository.
        return new StdSchedulerFactory(new NameValueCollection
        {
            ["quartz.scheduler.instanceName"] = "core-tests-" + Guid.NewGuid(),
        }).GetScheduler().GetAwaiter().GetResult();
    }

    public Task<IReadOnlyList<IScheduler>> GetAllSchedulers(CancellationToken cancellationToken = default) => Task.FromResult<IReadOnlyList<IScheduler>>(new[] { Scheduler });
    public Task<IScheduler> GetScheduler(CancellationToken cancellationToken = default) => Task.FromResult(Scheduler);
    public Task<IScheduler> GetScheduler(string schedName, CancellationToken cancellationToken = default) => Task.FromResult(Scheduler);
    /// <summary>
    /// Blocks until the scheduler's Shutdown task completes.
    /// </summary>
    public void Dispose() => Scheduler.Shutdown().GetAwaiter().GetResult();
}

/// <summary>Stands in for the licence server, which these tests never call.</summary>
public sealed class TestLicenseManager : ILicenseManager
{
    /// <summary>
    /// Starts licensed; tests set it to false to get an Unlicensed integration status.
    /// </summary>
    public bool Licensed { get; set; } = true;
    public Task<bool> IsLicensedAsync(string companyName, string integrationId, CancellationToken cancellationToken = default) => Task.FromResult(Licensed);
    /// <summary>
    /// Refresh does nothing, so the next IsLicensedAsync simply reads the current flag.
    /// </summary>
    public void Refresh(string companyName = null) { }
    public Task<string> GetGpVersion(string companyName, CancellationToken cancellationToken = default) => Task.FromResult("18.0");
    public Task<string> GetSqlServerVersion(string companyName, CancellationToken cancellationToken = default) => Task.FromResult("16.0");
}

/// <summary>The smallest integration: its authentication and job stages answer as told.</summary>
public sealed class TestIntegration : IntegrationInitializer
{
    public TestIntegration(IOptionsMonitor<CompanyOptionsDictionary> companies, IMigrationRunnerFactory migrations, IConfiguration configuration, ISchedulerFactory schedulers, ILicenseManager licenses)
        : base(NullLogger<IntegrationInitializer>.Instance, companies, migrations, configuration, schedulers, licenses)
    {
    }

    /// <summary>
    /// The id test is what the RPC tests look up, and it forms the job group company:test.
    /// </summary>
    public override string Id => "test";
    public override string DisplayName => "Test";
    /// <summary>
    /// When set, refreshing authentication fails with this code; null means success with Ok.
    /// </summary>
    public StatusCode? AuthFailure { get; set; }
    /// <summary>
    /// When true, scheduling throws a SchedulerException before any job is added.
    /// </summary>
    public bool SchedulingFails { get; set; }

    protected override async Task ScheduleJobsAsync(IScheduler scheduler, string companyName, CancellationToken cancellationToken = default)
    {
        if (SchedulingFails)
        {
            throw new SchedulerException("scheduling failed");
        }

        // The job and trigger are both named Export in the group <company>:<Id>, for example
        // acme:test. The cron expression fires at midnight every day.
        await scheduler.ScheduleJob(JobBuilder.Create<NoOpJob>().WithIdentity("Export", $"{companyName}:{Id}").Build(),
            TriggerBuilder.Create().WithIdentity("Export", $"{companyName}:{Id}").WithCronSchedule("0 0 0 1/1 * ? *").Build(), cancellationToken).ConfigureAwait(false);
    }

    protected override Task<OperationResult<StatusCode>> RefreshAuthenticationImplAsync(string companyName, CancellationToken cancellationToken = default) =>
        Task.FromResult(AuthFailure is { } code ? OperationResult.GetFailureResult(code, "sign in needed") : OperationResult.GetSuccessResult(StatusCode.Ok));

    /// <summary>
    /// Every company gets the same health data, a single checked entry set to true.
    /// </summary>
    public override Task<Dictionary<string, object>> GetHealthCheckData(string companyName) => Task.FromResult(new Dictionary<string, object> { ["checked"] = true });

    public class NoOpJob : IJob
    {
        public Task Execute(IJobExecutionContext context) => Task.CompletedTask;
    }
}

/// <summary>An integration's settings source that fails to load while it holds <see cref="FailsFor"/>, as when that company lacks the settings table.</summary>
public sealed class FailingSettingsProvider : ConfigurationProvider, ISqlConfigurationProvider
{
    public string Tag { get; init; }
    public string FailsFor { get; init; }
    /// <summary>
    /// Set by the test before the configuration is built; Load fails only if it holds a key equal
    /// to FailsFor.
    /// </summary>
    public CompanyOptionsDictionary Companies { get; set; } = new();
    /// <summary>
    /// Configuration calls Load while the root is being built, so a matching company makes the
    /// harness's build itself throw.
    /// </summary>
    public override void Load()
    {
        if (Companies.ContainsKey(FailsFor)) throw new InvalidOperationException("Invalid object name 'spexp.TestSettings'.");
    }
}

/// <summary>A ServerCallContext carrying request headers.</summary>
public sealed class TestServerCallContext : ServerCallContext
{
    private readonly Metadata _headers;
    /// <summary>
    /// Without a company id the headers are empty; otherwise they carry one company-id entry.
    /// </summary>
    public TestServerCallContext(string companyId = null) => _headers = companyId == null ? new Metadata() : new Metadata { { "company-id", companyId } };
    protected override string MethodCore => "test";
    protected override string HostCore => "localhost";
    protected override string PeerCore => "test";
    /// <summary>
    /// The context has no deadline, no cancellation and no auth context.
    /// </summary>
    protected override DateTime DeadlineCore => DateTime.MaxValue;
    protected override Metadata RequestHeadersCore => _headers;
    protected override CancellationToken CancellationTokenCore => CancellationToken.None;
    protected override Metadata ResponseTrailersCore { get; } = new();
    protected override Status StatusCore { get; set; }
    protected override WriteOptions WriteOptionsCore { get; set; }
    protected override AuthContext AuthContextCore => null;
    protected override ContextPropagationToken CreatePropagationTokenCore(ContextPropagationOptions options) => null;
    protected override Task WriteResponseHeadersAsyncCore(Metadata responseHeaders) => Task.CompletedTask;
}

/// <summary>
/// Core's company services, optionally over the JSON settings file the service writes off Windows, with doubles for the database, migrations, scheduler and licence server.
/// </summary>
public sealed class CoreHarness : IDisposable
{
    /// <summary>
    /// This one file, next to the test binaries, is shared by every harness that opts in, and
    /// Dispose leaves it in place.
    /// </summary>
    public static readonly string SettingsPath = Path.Combine(AppContext.BaseDirectory, "appsettings.Development.json");

    public CoreHarness(params string[] companies)
        : this(false, companies)
    {
    }

    public CoreHarness(bool withSettingsFile, params string[] companies)
        : this(withSettingsFile, null, companies)
    {
    }

    public CoreHarness(ConfigurationProvider settings, params string[] companies)
        : this(false, settings, companies)
    {
    }

    private CoreHarness(bool withSettingsFile, ConfigurationProvider settings, string[] companies)
    {
        // Each company gets a connection string; for example, acme becomes
        // Server=sql1;Database=acme;User ID=sa;Password=x, so the database name matches the
        // company name.
        var initial = companies.ToDictionary(z => $"Companies:{z}:ConnectionString", z => (string)$"Server=sql1;Database={z};User ID=sa;Password=x");
        var builder = new ConfigurationBuilder().AddInMemoryCollection(initial);
        if (withSettingsFile)
        {
            // The JSON source is added with optional set to false, so a missing file would throw;
            // an empty object is written first.
            if (!File.Exists(SettingsPath))
            {
                File.WriteAllText(SettingsPath, "{}");
            }

            // Added after the in-memory entries, so keys in the file override them.
            builder.AddJsonFile(SettingsPath, optional: false, reloadOnChange: false);
        }

        if (settings != null)
        {
            // The extra provider goes last, so it wins over both earlier sources.
            builder.AddProvider(_ => settings);
        }

        Configuration = builder.Build();

        var services = new ServiceCollection();
        services.AddOptions();
        // A private service provider binds the Companies section to one options monitor, which the
        // initializer, the integration, the RPC service and the contexts all share.
        services.Configure<CompanyOptionsDictionary>(Configuration.GetSection("Companies"));
        Companies = services.BuildServiceProvider().GetRequiredService<IOptionsMonitor<CompanyOptionsDictionary>>();

        var env = new HostingEnvironment { EnvironmentName = "Development" };
        // Db, Migrations, Schedulers and Licenses are property initializers, so they already exist
        // here even though they are declared below. The initializer runs in a Development
        // environment over the fake database, reached through the protocol resolver.
        CompanyInitializer = new CompanyInitializer(NullLogger<CompanyInitializer>.Instance, Configuration, Companies, Migrations,
            new ConnectionStringProtocolResolver(NullLogger<ConnectionStringProtocolResolver>.Instance, Db), new RegistryService(),
            new AppSettingsJsonWriterService(NullLogger<AppSettingsJsonWriterService>.Instance, env, new JsonFileWriter()), Schedulers);
        Integration = new TestIntegration(Companies, Migrations, Configuration, Schedulers, Licenses);
        // AutoMapper loads every profile in the assembly that defines CompanyRpcService.
        Mapper = new MapperConfiguration(z => z.AddMaps(typeof(CompanyRpcService).Assembly)).CreateMapper();
    }

    public IConfigurationRoot Configuration { get; }
    public IOptionsMonitor<CompanyOptionsDictionary> Companies { get; }
    public FakeDbConnectionFactory Db { get; } = new();
    public FakeMigrationRunnerFactory Migrations { get; } = new();
    public TestSchedulerFactory Schedulers { get; } = new();
    public TestLicenseManager Licenses { get; } = new();
    public CompanyInitializer CompanyInitializer { get; }
    public TestIntegration Integration { get; }
    public IMapper Mapper { get; }

    /// <summary>
    /// Each call builds a new service over the shared harness state; a passed factory replaces the
    /// fake one, as the unreachable-server test does.
    /// </summary>
    public CompanyRpcService CreateCompanyService(IDbConnectionFactory db = null) =>
        new(NullLogger<CompanyRpcService>.Instance, Companies, Mapper, CompanyInitializer, new IIntegrationInitializer[] { Integration }, db ?? Db);

    public CompanyContext CreateContext(string company)
    {
        // The context is initialized for the given company before it is returned.
        var context = new CompanyContext(NullLogger<CompanyContext>.Instance, Companies, Db, Licenses);
        context.Initialize(company);
        return context;
    }

    /// <summary>
    /// Only the scheduler is shut down; the settings file stays.
    /// </summary>
    public void Dispose() => Schedulers.Dispose();
}
