/*
 * Tests whether SQL Server can be reached by opening a connection through the connection factory
 * and running "SELECT 1". Any failure, including a blank connection string, is caught and returned
 * as a false result that carries the exception, so callers inspect the result instead of catching.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.Sql
{
    public class SqlServerHealthCheck : ISqlServerHealthCheck
    {
        private readonly IDbConnectionFactory _dbConnectionFactory;

        public SqlServerHealthCheck(IDbConnectionFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public async Task<SqlServerHealthCheckResult> CheckHealthAsync(string connectionString, CancellationToken cancellationToken = default)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(connectionString))
                    throw new ArgumentException($"connection string can't be null or whitespace");

                // The connection and command are disposed when the block exits, whether the query
                // succeeded or threw.
                using (var connection = await _dbConnectionFactory.OpenConnectionAsync(connectionString, cancellationToken)
                       .ConfigureAwait(false))
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT 1;";
                    await command.ExecuteScalarAsync(cancellationToken)
                        .ConfigureAwait(false);
                    return new SqlServerHealthCheckResult(true);
                }
            }
            catch (Exception ex)
            {
                return new SqlServerHealthCheckResult(false, ex);
            }
        }
    }
}
