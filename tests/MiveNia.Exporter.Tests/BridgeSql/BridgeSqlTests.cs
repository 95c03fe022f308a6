/*
 * Checks the Bridge SQL assets without a database. Every embedded script name the code asks for
 * must resolve to exactly one resource, and each Load script must join the entity map on its own
 * entity type. The AddEntityMapTable migration must produce the expected create and drop
 * statements. Scripts are read through EmbeddedResourceReader with a fresh cache per test, and
 * migrations are previewed by logging their generated SQL into a string.
 */
using System.Collections.Concurrent;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Initialization;
using FluentMigrator.Runner.Logging;
using FluentMigrator.Runner.Processors;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.Bridge.Migrations;
using MiveNia.Exporter.Bridge.Models;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.FluentMigrator;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Utilities;
using Nito.AsyncEx;
using Xunit;

namespace MiveNia.Exporter.Tests.BridgeSql;

public class BridgeSqlTests
{
    /// <summary>
    /// Resources are searched across the Bridge models' assembly and Core's SqlQueryProvider
    /// assembly, so a name may resolve in either but must not match in both.
    /// </summary>
    private static readonly System.Reflection.Assembly[] Assemblies =
        { typeof(Customer).Assembly, typeof(SqlQueryProvider<>).Assembly };

    /// <summary>
    /// One Load file per exported entity type, plus the names EntityMapSqlQueryProvider and
    /// SqlQueryProvider ask for when saving the map and the settings.
    /// </summary>
    public static TheoryData<string> Names()
    {
        var names = new TheoryData<string>
        {
            "InsertOrUpdate.IBridgeEntityMap.sql",
            "InsertOrUpdate.Bulk.IBridgeEntityMap.sql",
            "Delete.IBridgeEntityMap",
            "InsertOrUpdate.BridgeSettings.sql",
        };
        // Unknown is skipped; every other EntityType name needs a Load script, for example
        // Customer needs Load.Customer.sql, so adding an enum member without a script fails this
        // theory.
        foreach (var type in Enum.GetNames<EntityType>().Where(z => z != nameof(EntityType.Unknown)))
            names.Add($"Load.{type}.sql");
        return names;
    }

    [Theory]
    [MemberData(nameof(Names))]
    public async Task Each_name_resolves_to_exactly_one_embedded_resource(string name)
    {
        var reader = new EmbeddedResourceReader(Assemblies, new ConcurrentDictionary<string, AsyncLazy<string>>());

        var sql = await reader.GetEmbeddedResourceAsync(name);

        Assert.False(string.IsNullOrWhiteSpace(sql));
        // Matching is by substring, so the Delete name, which has no extension, must not be
        // contained in any other resource name either.
        Assert.Single(Assemblies.SelectMany(a => a.GetManifestResourceNames()), z => z.Contains(name));
    }

    /// <summary>
    /// Business_Central_Id comes from the map rows of the model's own entity type; the line rows of
    /// purchase documents carry no map id.
    /// </summary>
    [Theory]
    [InlineData(EntityType.Customer)]
    [InlineData(EntityType.CustomerAddress)]
    [InlineData(EntityType.Vendor)]
    [InlineData(EntityType.VendorAddress)]
    [InlineData(EntityType.SalesDocument)]
    [InlineData(EntityType.SalesLineItem)]
    [InlineData(EntityType.SalesDocumentGLLine)]
    [InlineData(EntityType.GLTransaction)]
    [InlineData(EntityType.GLDistribution)]
    [InlineData(EntityType.PurchaseDocument)]
    public async Task Load_joins_the_entity_map_on_its_entity_type(EntityType entityType)
    {
        var reader = new EmbeddedResourceReader(Assemblies, new ConcurrentDictionary<string, AsyncLazy<string>>());

        var sql = await reader.GetEmbeddedResourceAsync($"Load.{entityType}.sql");

        // Line endings are normalized and a newline is appended so the number must end its line;
        // for example, value 1 does not match a line holding 10.
        Assert.Contains($"m.EntityType = {(int)entityType}\n", sql.ReplaceLineEndings("\n") + "\n");
    }

    [Fact]
    public void Migration_up_and_down_create_and_drop_the_table_and_the_table_type()
    {
        // Up and down are run separately, each writing into its own script.
        var up = Preview(runner => runner.Up(new AddEntityMapTable()));
        var down = Preview(runner => runner.Down(new AddEntityMapTable()));

        Assert.Contains("CREATE TABLE [spexp].[BridgeEntityMap]", up);
        Assert.Contains("PRIMARY KEY ([InternalId], [EntityType])", up);
        // The table type is compared as full text, so its column order, types and sizes are all
        // part of the check.
        Assert.Contains("CREATE TYPE [spexp].[IBridgeEntityMap] AS TABLE ([Business_Central_Id] [uniqueidentifier] NOT NULL, [EntityType] [int] NOT NULL, [EntityTypeName] [nvarchar](50) NOT NULL, [InternalId] [nvarchar](255) NOT NULL)", up);
        Assert.Contains("DROP TYPE [spexp].[IBridgeEntityMap]", down);
        Assert.Contains("DROP TABLE [spexp].[BridgeEntityMap]", down);
    }

    /// <summary>
    /// Runs through Core's runner set-up with no connection, so the SQL Server generator writes
    /// the SQL to the script instead of a server.
    /// </summary>
    private static string Preview(Action<IMigrationRunner> run)
    {
        // The script logger provider writes each generated statement to this writer, which becomes
        // the returned text.
        var script = new StringWriter();
        // An empty connection string, together with NoConnection and PreviewOnly, keeps the runner
        // from opening a connection or executing anything.
        using var provider = new ServiceCollection()
            .ConfigureFluentMigrator(string.Empty, new DbUpdateSettings(), "bridge")
            .AddMigrations(typeof(AddEntityMapTable).Assembly)
            .Configure<RunnerOptions>(opt => opt.NoConnection = true)
            .Configure<ProcessorOptions>(opt => opt.PreviewOnly = true)
            .AddSingleton<ILoggerProvider>(new SqlScriptFluentMigratorLoggerProvider(script, new SqlScriptFluentMigratorLoggerOptions()))
            .AddLogging()
            .BuildServiceProvider();

        run(provider.GetRequiredService<IMigrationRunner>());
        return script.ToString();
    }
}
