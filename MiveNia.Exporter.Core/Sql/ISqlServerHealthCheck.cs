/*
 * Contract that checks the SQL Server a connection string points to and returns a
 * SqlServerHealthCheckResult.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.Sql;

public interface ISqlServerHealthCheck
{
    Task<SqlServerHealthCheckResult> CheckHealthAsync(string connectionString, CancellationToken cancellationToken = default);
}
