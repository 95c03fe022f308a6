/*
 * Configures FluentMigrator for SQL Server with a connection string and a command timeout in
 * seconds from DbUpdateSettings. Applied versions are tracked through VersionTableMetadata.
 * AddMigrations registers an assembly as a migration source, which MigrationRunnerFactory copies
 * into each runner's services.
 */
using System.Reflection;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Initialization;
using FluentMigrator.Runner.VersionTableInfo;
using Microsoft.Extensions.DependencyInjection;
using MiveNia.Exporter.Core.Configuration;

namespace MiveNia.Exporter.Core.FluentMigrator
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection ConfigureFluentMigrator(
            this IServiceCollection services,
            string connectionString,
            DbUpdateSettings options,
            params string[] tags) =>
            services
                .AddFluentMigratorCore()
                .ConfigureRunner(z => z
                    .AddSqlServer()
                    .WithGlobalConnectionString(connectionString)
                    .WithGlobalCommandTimeout(TimeSpan.FromSeconds(options.Timeout)))
                .AddScoped<IVersionTableMetaData, VersionTableMetadata>()
                .Configure<RunnerOptions>(opt =>
                {
                    // A run uses one transaction across all its migrations.
                    opt.TransactionPerSession = true;

                    // With no tags, the runner keeps its default tag handling.
                    if (tags == null || tags.Length == 0)
                        return;

                    // must be tagged
                    opt.IncludeUntaggedMigrations = false;
                    // When tags are given, only migrations carrying a matching tag run.
                    opt.Tags = tags;
                })
            ;

        public static IServiceCollection AddMigrations(
            this IServiceCollection services,
            Assembly assembly
        ) => services.AddSingleton<IAssemblySourceItem>(_ =>
                new AssemblySourceItem(assembly));
    }
}
