/*
 * Checks that each embedded SQL script the Analytics Cloud code asks for by name resolves to
 * exactly one manifest resource across the Core, Bridge and Analytics Cloud assemblies. One test
 * runs the migrations up through the shared runner factory with an empty connection string.
 * Another runs a rollback in preview mode and reads the generated SQL back from a string writer.
 * The third drives the validation report service through a recording query wrapper and compares
 * each captured query with the resource text read straight from the assembly. The two private
 * doubles stand in for the database, so connections are null and no query reaches a server.
 */
using System.Collections.Concurrent;
using System.Data;
using System.Data.Common;
using System.Reflection;
using Dapper;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Initialization;
using FluentMigrator.Runner.Logging;
using FluentMigrator.Runner.Processors;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using MiveNia.Exporter.AnalyticsCloud;
using MiveNia.Exporter.AnalyticsCloud.EventExport.Migrations;
using MiveNia.Exporter.AnalyticsCloud.Validation;
using MiveNia.Exporter.Bridge;
using MiveNia.Exporter.Core;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.FluentMigrator;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Utilities;
using Nito.AsyncEx;
using Xunit;

namespace MiveNia.Exporter.Tests.AnalyticsCloudSql;

/// <summary>
/// The embedded SQL that the Analytics Cloud migrations and validation report ask for by name,
/// looked up among the resources of the same assemblies the service searches.
/// </summary>
public class EmbeddedSqlTests
{
    /// <summary>
    /// The same three assemblies feed the runner factory's sources and the resource reader, so a
    /// script name that matched in two of them would count as ambiguous here too.
    /// </summary>
    private static readonly Assembly[] Assemblies =
    {
        typeof(CoreServiceBootstrapper).Assembly,
        typeof(BridgeServiceBootstrapper).Assembly,
        typeof(AnalyticsCloudServiceBootstrapper).Assembly,
    };

    [Fact]
    public void Migrations_find_each_trigger_script_once()
    {
        // Default update settings, taken through the options system because the factory wants a
        // monitor rather than a plain value.
        var options = new ServiceCollection().Configure<DbUpdateSettings>(_ => { })
            .BuildServiceProvider().GetRequiredService<IOptionsMonitor<DbUpdateSettings>>();
        var factory = new MigrationRunnerFactory(NullLoggerFactory.Instance,
            Assemblies.Select(a => new AssemblySourceItem(a)), options);

        // No connection string: FluentMigrator runs the migrations without a database, but still
        // reads each embedded script and throws when a name matches no resource or several.
        factory.CreateRunner(string.Empty, "analytics-cloud").MigrateUp();
    }

    /// <summary>
    /// Runs through Core's runner set-up with no connection, so the SQL Server generator writes
    /// the rollback's SQL to the script instead of a server.
    /// </summary>
    [Fact]
    public void Rolling_back_the_event_tables_drops_both_triggers_before_the_tables()
    {
        var script = new StringWriter();
        using var provider = new ServiceCollection()
            .ConfigureFluentMigrator(string.Empty, new DbUpdateSettings(), "analytics-cloud")
            .AddMigrations(typeof(AddWorkflowEventTables).Assembly)
            .Configure<RunnerOptions>(opt => opt.NoConnection = true)
            .Configure<ProcessorOptions>(opt => opt.PreviewOnly = true)
            .AddSingleton<ILoggerProvider>(new SqlScriptFluentMigratorLoggerProvider(script, new SqlScriptFluentMigratorLoggerOptions()))
            .AddLogging()
            .BuildServiceProvider();

        provider.GetRequiredService<IMigrationRunner>().Down(new AddWorkflowEventTables());

        var down = script.ToString();
        // IndexOf gives -1 when a statement is missing, and InRange(x, 0, firstTable) then fails
        // for a missing trigger drop; it also fails when there is no DROP TABLE at all, since the
        // range becomes 0 to -1.
        var firstTable = down.IndexOf("DROP TABLE");
        // Each trigger drop must appear in the script and come before the first table drop,
        // because a trigger still bound to a table would be dropped along with that table or block
        // the drop.
        Assert.InRange(down.IndexOf("DROP TRIGGER dbo.sptSalesDocumentEvent"), 0, firstTable);
        Assert.InRange(down.IndexOf("DROP TRIGGER dbo.sptSalesDocumentCloseEvent"), 0, firstTable);
    }

    [Fact]
    public async Task Validation_report_reads_each_query_from_its_own_file()
    {
        // The reader keeps one lazy load per requested name in this dictionary; its keys are
        // checked afterwards as the names that were actually asked for.
        var cache = new ConcurrentDictionary<string, AsyncLazy<string>>();
        var dapper = new RecordingDapper();
        var companies = new ServiceCollection()
            .Configure<CompanyOptionsDictionary>(c => c["Fabrikam"] = new CompanyOptions { ConnectionString = "Server=gp" })
            .BuildServiceProvider().GetRequiredService<IOptionsMonitor<CompanyOptionsDictionary>>();
        // Null connections are harmless here because the recording wrapper never touches the
        // connection it is handed.
        var service = new ValidationReportService(NullLogger<ValidationReportService>.Instance,
            new NoConnectionFactory(), dapper, new EmbeddedResourceReader(Assemblies, cache), companies);

        // The three report calls make five queries in order: one each for the first two, and three
        // for the troubleshooting report (audits, document, events).
        await service.GetDocumentTypeReports("Fabrikam");
        await service.FindMissingTransitions("Fabrikam");
        await service.GetDocumentTroubleShootingReport("Fabrikam", "ORD0001");

        var files = new[] { "DocumentTypeReport", "FindMissingTransitions", "DocumentAudits", "Document", "DocumentEvents" };
        // Sequence equality checks both the text of each query and its order, so a swapped or
        // misnamed file fails the test.
        Assert.Equal(files.Select(f => ReadResource($"MiveNia.Exporter.AnalyticsCloud.Sql.Validation.{f}.sql")), dapper.Sql);
        // Only the three troubleshooting queries are filtered by document, so the first two are
        // skipped before checking for the parameter.
        Assert.All(dapper.Sql.Skip(2), sql => Assert.Contains("@documentNum", sql));
        // Each requested name must be a substring of exactly one resource name in all assemblies;
        // a short name such as "Document" could otherwise also match "DocumentEvents" or
        // "DocumentAudits".
        Assert.All(cache.Keys, name => Assert.Single(
            Assemblies.SelectMany(a => a.GetManifestResourceNames()), r => r.Contains(name)));
    }

    /// <summary>
    /// Reads a resource by its full manifest name from the Analytics Cloud assembly only; this
    /// gives the expected text independently of the reader under test.
    /// </summary>
    private static string ReadResource(string name)
    {
        using var stream = typeof(AnalyticsCloudServiceBootstrapper).Assembly.GetManifestResourceStream(name);
        Assert.NotNull(stream);
        using var reader = new StreamReader(stream);
        return reader.ReadToEnd();
    }

    /// <summary>
    /// Hands out null connections, which is enough for code that only passes the connection to the
    /// recording wrapper.
    /// </summary>
    private sealed class NoConnectionFactory : IDbConnectionFactory
    {
        public DbConnection OpenConnection(string connectionString) => null;

        public Task<DbConnection> OpenConnectionAsync(string connectionString, CancellationToken cancellationToken = default) =>
            Task.FromResult<DbConnection>(null);
    }

    /// <summary>
    /// Records the SQL of the string-based query overloads, which the report service is expected to
    /// use; every other overload throws, so any call through them fails the test.
    /// </summary>
    private sealed class RecordingDapper : IDapperWrapper
    {
        public List<string> Sql { get; } = new();

        public Task<IEnumerable<T>> QueryAsync<T>(IDbConnection cnn, string sql, IDictionary<string, object> parameters = null, int commandTimeoutSeconds = 30, CancellationToken cancellationToken = default)
        {
            Sql.Add(sql);
            // An empty result lets each report method finish without any rows to map.
            return Task.FromResult(Enumerable.Empty<T>());
        }

        public Task<T> QueryFirstOrDefaultAsync<T>(IDbConnection cnn, string sql, IDictionary<string, object> parameters = null, int commandTimeoutSeconds = 30, CancellationToken cancellationToken = default)
        {
            Sql.Add(sql);
            // Default of T is null for reference types, so the service sees "not found" and goes
            // on.
            return Task.FromResult(default(T));
        }

        public Task<IEnumerable<T>> QueryAsync<T>(IDbConnection cnn, CommandDefinition command) => throw new NotSupportedException();
        public Task<int> ExecuteAsync(IDbConnection cnn, CommandDefinition command) => throw new NotSupportedException();
        public Task<T> QuerySingleAsync<T>(IDbConnection cnn, CommandDefinition command) => throw new NotSupportedException();
        public Task<T> QueryFirstOrDefaultAsync<T>(IDbConnection cnn, CommandDefinition command) => throw new NotSupportedException();
        public Task<int> ExecuteAsync(IDbConnection cnn, string sql, IDictionary<string, object> parameters = null, int commandTimeoutSeconds = 30, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<T> QuerySingleAsync<T>(IDbConnection cnn, string sql, IDictionary<string, object> parameters = null, int commandTimeoutSeconds = 30, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    }
}
