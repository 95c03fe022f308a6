/*
 * Declares the data-access contract for entities of type T: filtered and ordered reads, paged
 * reads, streamed reads, a count, and single, bulk and delete writes. Every member takes an
 * optional IDbConnection and a CancellationToken, so a caller can pass in a connection it already
 * holds. Filters are passed as SqlWhere values.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using MiveNia.Exporter.Core.Sql;

namespace MiveNia.Exporter.Core.Repositories;

public interface IRepository<T>
{
    Task<List<T>> ReadAsync(SqlWhere sqlw, string? orderBy = null, IDbConnection? connection = null, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Unlike ReadAsync, orderBy is required here; pageSize and startIndex pick the slice of rows
    /// returned.
    /// </summary>
    Task<List<T>> ReadPageAsync(SqlWhere sqlw, string orderBy, int pageSize, int startIndex, IDbConnection? connection = null, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Takes no SqlWhere, so it streams every row of T.
    /// </summary>
    IAsyncEnumerable<T> ReadAllAsync(IDbConnection? connection = null, CancellationToken cancellationToken = default);
    
    IAsyncEnumerable<T> ReadAsAsyncEnumerableAsync(SqlWhere sqlw, IDbConnection? connection = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes only a parameter dictionary, with no SqlWhere and no SQL text among its arguments.
    /// </summary>
    IAsyncEnumerable<T> ReadRawSqlAsAsyncEnumerableAsync(Dictionary<string, object> parameters, IDbConnection? connection = null, CancellationToken cancellationToken = default);
    /// <summary>
    /// Takes the same SqlWhere as the reads, so it counts the rows that filter selects.
    /// </summary>
    Task<int> GetCountAsync(SqlWhere sqlw, IDbConnection? connection = null, CancellationToken cancellationToken = default);
    
    Task SaveAsync(T entity, IDbConnection? connection = null, CancellationToken cancellationToken = default);
    
    Task BulkSaveAsync(List<T> entities, IDbConnection? connection = null, CancellationToken cancellationToken = default);
    
    Task DeleteAsync(T entity, IDbConnection? connection = null, CancellationToken cancellationToken = default);
}
