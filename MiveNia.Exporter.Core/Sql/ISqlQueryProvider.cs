/*
 * Contract that builds Query objects for entity type T, asynchronously: plain loads, paged loads,
 * insert-or-update for one or many entities, delete and count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.Sql;

public interface ISqlQueryProvider<T> where T : class
{
    Task<Query> GetLoadQueryAsync(SqlWhere? sqlw = null, string? orderBy = null);

    Task<Query> GetPagedLoadQueryAsync(SqlWhere sqlw, string orderBy, int pageSize, int startIndex);

    /// <summary>
    /// These paged overloads take an optional last entity rather than a start index, so the page
    /// follows that entity.
    /// </summary>
    Task<Query> GetPagedLoadQueryAsync(Dictionary<string, object> parameters, T? last = null);

    Task<Query> GetPagedLoadQueryAsync(int pageSize, T? last = null, SqlWhere? sqlw = null);

    Task<Query> GetInsertOrUpdateQueryAsync(T entity);

    Task<Query> GetBulkInsertOrUpdateQueryAsync(List<T> entities);

    Task<Query> GetDeleteQueryAsync(T entity);
    
    Task<Query> GetCountQueryAsync(SqlWhere sqlw);
}
