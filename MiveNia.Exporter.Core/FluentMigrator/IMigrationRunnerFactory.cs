/*
 * Creates a migration runner for a connection string, limited to the given tags.
 */
using FluentMigrator.Runner;

namespace MiveNia.Exporter.Core.FluentMigrator
{
    public interface IMigrationRunnerFactory
    {
        IMigrationRunner CreateRunner(string connectionString, params string[] tags);
    }
}
