/*
 * Contract that opens database connections from a connection string, synchronously or
 * asynchronously, returning a DbConnection.
 */
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.Sql;

public interface IDbConnectionFactory
{
    DbConnection OpenConnection(string connectionString);

    Task<DbConnection> OpenConnectionAsync(string connectionString, CancellationToken cancellationToken = default);
}
