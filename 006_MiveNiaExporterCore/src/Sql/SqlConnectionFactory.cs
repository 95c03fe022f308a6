using System.Data.Common;
using Microsoft.Data.SqlClient;

namespace MiveNia.Exporter.Core.Sql;

public class SqlConnectionFactory 
    : IDbConnectionFactory
{
    public DbConnection OpenConnection(string connectionString)
    {
        var connection = new SqlConnection(connectionString);
        (connection as DbConnection).Open();
        return connection;
    }

    public async Task<DbConnection> OpenConnectionAsync(string connectionString, CancellationToken cancellationToken = default)
    {
        var conn = new SqlConnection(connectionString);
        // If opening fails or is cancelled, the exception propagates and the new connection is not
        // disposed here.
        await conn.OpenAsync(cancellationToken).ConfigureAwait(false);
        return conn;
    }
}
