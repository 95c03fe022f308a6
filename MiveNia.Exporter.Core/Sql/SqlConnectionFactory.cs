/*
 * Opens SQL Server connections for the connection-factory interface, in blocking and asynchronous
 * forms. Each method builds a new connection, opens it and returns it already open, so the caller
 * owns it and must dispose it.
 */
using System.Data.Common;
using Microsoft.Data.SqlClient;

namespace MiveNia.Exporter.Core.Sql;

public class SqlConnectionFactory 
    : IDbConnectionFactory
{
    public DbConnection OpenConnection(string connectionString)
    {
        var connection = new SqlConnection(connectionString);
        try
        {
            connection.Open();
        }
        catch
        {
            // A connection that fails to open is disposed here so it does not leak, and the bare
            // throw rethrows the original exception with its stack trace.
            connection.Dispose();
            throw;
        }
        return connection;
    }

    public async Task<DbConnection> OpenConnectionAsync(string connectionString, CancellationToken cancellationToken = default)
    {
        var conn = new SqlConnection(connectionString);
        // If opening fails or is cancelled, the new connection is disposed and the exception
        // propagates.
        try
        {
            await conn.OpenAsync(cancellationToken).ConfigureAwait(false);
        }
        catch
        {
            await conn.DisposeAsync().ConfigureAwait(false);
            throw;
        }
        return conn;
    }
}
