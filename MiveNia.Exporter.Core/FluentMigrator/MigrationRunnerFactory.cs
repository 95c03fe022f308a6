/*
 * Creates a migration runner for one connection string when asked. Each call builds its own
 * service collection and resolves the runner from it. That collection holds FluentMigrator
 * configured for the database and optional tags, the shared logger factory and every registered
 * migration assembly.
 */
using FluentMigrator.Runner;
using FluentMigrator.Runner.Initialization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MiveNia.Exporter.Core.Configuration;

namespace MiveNia.Exporter.Core.FluentMigrator
{
    public class MigrationRunnerFactory : IMigrationRunnerFactory
    {
        private readonly ILoggerFactory _loggerFactory;
        private readonly IEnumerable<IAssemblySourceItem> _sources;
        private readonly IOptionsMonitor<DbUpdateSettings> _options;

        public MigrationRunnerFactory(
            ILoggerFactory loggerFactory,
            IEnumerable<IAssemblySourceItem> sources,
            IOptionsMonitor<DbUpdateSettings> options)
        {
            _loggerFactory = loggerFactory;
            _sources = sources;
            _options = options;
        }

        public IMigrationRunner CreateRunner(string connectionString, params string[] tags)
        {
            // CurrentValue is read on each call, so a changed Timeout applies to the next runner
            // created.
            var collection = new ServiceCollection()
                .ConfigureFluentMigrator(connectionString, _options.CurrentValue, tags)
                .AddSingleton(_loggerFactory);

            // The sources come from AddMigrations and tell the runner which assemblies hold
            // migrations.
            foreach (var source in _sources)
                collection.AddSingleton(source);
            
            var serviceProvider = collection.BuildServiceProvider();
                
            return serviceProvider.GetRequiredService<IMigrationRunner>();
        }
    }
}
