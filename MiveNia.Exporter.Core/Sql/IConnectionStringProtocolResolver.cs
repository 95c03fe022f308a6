/*
 * Contract that tells whether a connection string names its protocol and obtains that protocol
 * asynchronously.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.Sql;

public interface IConnectionStringProtocolResolver
{
    bool HasExplicitProtocol(string connectionString);

    Task<string> GetProtocolAsync(string connectionString, CancellationToken cancellationToken = default);
}
