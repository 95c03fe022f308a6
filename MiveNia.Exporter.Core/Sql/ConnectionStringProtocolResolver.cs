/*
 * Works out which SQL Server network protocol a connection string reaches its server with.
 * HasExplicitProtocol only checks the data source for a "tcp:", "np:" or "lpc:" prefix.
 * GetProtocolAsync probes by opening a real connection for each prefix through the injected
 * connection factory, stopping at the first that succeeds. Failed probes are logged with the
 * password removed from the connection string.
 */
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using System.Data.Common;

namespace MiveNia.Exporter.Core.Sql
{
    public class ConnectionStringProtocolResolver : IConnectionStringProtocolResolver
    {
        /// <summary>
        /// Order matters: probing tries tcp, then np, then lpc, so when several work, tcp wins.
        /// </summary>
        private static readonly string[] Protocols = new[] { "tcp", "np", "lpc" };
        private readonly ILogger<ConnectionStringProtocolResolver> _logger;
        private readonly IDbConnectionFactory _connectionFactory;

        public ConnectionStringProtocolResolver(ILogger<ConnectionStringProtocolResolver> logger, IDbConnectionFactory connectionFactory)
        {
            _logger = logger;
            _connectionFactory = connectionFactory;
        }

        public bool HasExplicitProtocol(string connectionString)
        {
            var sqlConnectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
            foreach (var protocol in Protocols)
            {
                // The prefix comparison is case-sensitive, so "tcp:myserver" counts but
                // "TCP:myserver" does not.
                if (sqlConnectionStringBuilder.DataSource.StartsWith(protocol + ":"))
                {
                    return true;
                }
            }

            return false;
        }

        public async Task<string> GetProtocolAsync(string connectionString, CancellationToken cancellationToken = default)
        {
            try
            {
                foreach (var protocol in Protocols)
                {
                    // A SqlException becomes false inside the probe. Any other exception ends the
                    // whole loop through the catch below and yields null.
                    if (await DoesConnectionUseProtocolAsync(protocol, connectionString, cancellationToken).ConfigureAwait(false))
                    {
                        return protocol;
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.LogWarning(exception, "Failed to determine a connection string's protocol.  Connection string: " + RedactConnectionString(connectionString));
                return null;
            }

            // Reached when every protocol was tried and none opened a connection.
            _logger.LogWarning("Failed to determine a connection string's protocol.  Connection string: " + RedactConnectionString(connectionString));
            return null;
        }

        private static string RedactConnectionString(string connectionString)
        {
            try
            {
                var sqlConnectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
                // Removing the Password keyword before re-serializing keeps the secret out of the
                // log, while other keywords such as User ID stay.
                sqlConnectionStringBuilder.Remove("Password");
                return sqlConnectionStringBuilder.ConnectionString;
            }
            catch (Exception)
            {
                // A parse failure must not throw from inside the logging path, so a fixed
                // placeholder is logged instead.
                return "<unreadable>";
            }
        }

        private async Task<bool> DoesConnectionUseProtocolAsync(string protocol, string connectionString, CancellationToken cancellationToken = default)
        {
            try
            {
                var sqlConnectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
                // For a data source of "myserver" and protocol "np", the probe connects to
                // "np:myserver".
                sqlConnectionStringBuilder.DataSource = protocol + ":" + sqlConnectionStringBuilder.DataSource;

                // The opened connection only proves the protocol and is disposed right away.
                using var connection = await _connectionFactory.OpenConnectionAsync(sqlConnectionStringBuilder.ConnectionString, cancellationToken).ConfigureAwait(false);
                return true;
            }
            catch (SqlException)
            {
                // A timeout or any other connection error means this protocol does not reach the
                // server, so the next one is tried.
                return false;
            }
        }
    }
}
