/*
 * Instance wrapper over Dapper's static connection extension methods, so repositories call them
 * through IDapperWrapper. Overloads that take a CommandDefinition forward it directly; those that
 * take a string pack the SQL, parameter dictionary, timeout and cancellation token into a
 * CommandDefinition and call their counterpart.
 */
using Dapper;
using System.Data;

namespace MiveNia.Exporter.Core.Repositories;

public class DapperWrapper : IDapperWrapper
{
    public Task<IEnumerable<T>> QueryAsync<T>(IDbConnection cnn, CommandDefinition command) => 
        cnn.QueryAsync<T>(command);

    public Task<int> ExecuteAsync(IDbConnection cnn, CommandDefinition command) => 
        cnn.ExecuteAsync(command);

    /// <summary>
    /// Dapper's QuerySingleAsync throws unless the query returns exactly one row.
    /// </summary>
    public Task<T> QuerySingleAsync<T>(IDbConnection cnn, CommandDefinition command) => 
        cnn.QuerySingleAsync<T>(command);

    /// <summary>
    /// Returns default(T) when the query returns no rows, and the first row when it returns
    /// several.
    /// </summary>
    public Task<T> QueryFirstOrDefaultAsync<T>(IDbConnection cnn, CommandDefinition command) =>
        cnn.QueryFirstOrDefaultAsync<T>(command);

    /// <summary>
    /// The timeout defaults to 30 seconds; the dictionary is passed as Dapper's parameter object,
    /// so its keys bind to the SQL parameter names.
    /// </summary>
    public Task<IEnumerable<T>> QueryAsync<T>(IDbConnection cnn, string sql, IDictionary<string, object>? parameters = default, int commandTimeoutSeconds = 30, CancellationToken cancellationToken = default) => QueryAsync<T>(cnn, 
        new CommandDefinition(sql, parameters, commandTimeout: commandTimeoutSeconds, cancellationToken: cancellationToken));
        

    public Task<T> QuerySingleAsync<T>(IDbConnection cnn, string sql, IDictionary<string, object>? parameters = default, int commandTimeoutSeconds = 30, CancellationToken cancellationToken = default) => QuerySingleAsync<T>(cnn, 
        new CommandDefinition(sql, parameters, commandTimeout: commandTimeoutSeconds, cancellationToken: cancellationToken));

    public Task<int> ExecuteAsync(IDbConnection cnn, string sql, IDictionary<string, object>? parameters = default, int commandTimeoutSeconds = 30, CancellationToken cancellationToken = default) => ExecuteAsync(cnn,
        new CommandDefinition(sql, parameters, commandTimeout: commandTimeoutSeconds, cancellationToken: cancellationToken));

    public Task<T> QueryFirstOrDefaultAsync<T>(IDbConnection cnn, string sql, IDictionary<string, object>? parameters = default, int commandTimeoutSeconds = 30, CancellationToken cancellationToken = default) => QueryFirstOrDefaultAsync<T>(cnn,
        new CommandDefinition(sql, parameters, commandTimeout: commandTimeoutSeconds, cancellationToken: cancellationToken));
}
