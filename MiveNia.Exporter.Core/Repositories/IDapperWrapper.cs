/*
 * Wraps Dapper's async query and execute calls behind an interface so repositories can be tested
 * without a database. One set takes a ready CommandDefinition; the other builds the command from
 * SQL text, an optional parameter dictionary, a timeout and a cancellation token.
 */
using Dapper;
using System.Data;

namespace MiveNia.Exporter.Core.Repositories
{
    public interface IDapperWrapper
    {
        Task<IEnumerable<T>> QueryAsync<T>(IDbConnection cnn, CommandDefinition command);
        Task<int> ExecuteAsync(IDbConnection cnn, CommandDefinition command);
        Task<T> QuerySingleAsync<T>(IDbConnection cnn, CommandDefinition command);
        Task<T> QueryFirstOrDefaultAsync<T>(IDbConnection cnn, CommandDefinition command);

        /// <summary>
        /// In these overloads the timeout defaults to 30 seconds and parameters default to null
        /// when the SQL has none.
        /// </summary>
        Task<IEnumerable<T>> QueryAsync<T>(IDbConnection cnn, string sql, IDictionary<string, object> parameters = null, int commandTimeoutSeconds = 30, CancellationToken cancellationToken = default);
        Task<int> ExecuteAsync(IDbConnection cnn, string sql, IDictionary<string, object> parameters = null, int commandTimeoutSeconds = 30, CancellationToken cancellationToken = default);
        Task<T> QuerySingleAsync<T>(IDbConnection cnn, string sql, IDictionary<string, object> parameters = null, int commandTimeoutSeconds = 30, CancellationToken cancellationToken = default);
        Task<T> QueryFirstOrDefaultAsync<T>(IDbConnection cnn, string sql, IDictionary<string, object> parameters = null, int commandTimeoutSeconds = 30, CancellationToken cancellationToken = default);
    }
}
