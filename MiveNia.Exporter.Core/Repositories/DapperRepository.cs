/*
 * Generic data access for entity type T. SQL text and parameters come from a query provider, run
 * through a Dapper wrapper, and each database call sits inside a transient-retry policy. Loaded
 * rows have their string properties trimmed before they are returned. Every method uses the
 * company context's connection when the caller passes none. The streaming readers fetch page after
 * page, using the last record of the previous page as the cursor, and yield rows lazily until a
 * page comes back shorter than the company page size.
 */
using System.Data;
using System.Runtime.CompilerServices;

using Microsoft.Extensions.Logging;

using Polly;

using MiveNia.Exporter.Core.Sql;

namespace MiveNia.Exporter.Core.Repositories;

public class DapperRepository<T> : IRepository<T>
    where T : class {

    private readonly ILogger<DapperRepository<T>> _logger;
    private readonly IDapperWrapper _dapper;
    private readonly Sql.ISqlQueryProvider<T> _queryProvider;
    /// <summary>
    /// Only the RetryTransient policy is used. It wraps each database round trip separately, so a
    /// retry repeats just that one query or command.
    /// </summary>
    private readonly Sql.ISqlServerPolicies _policies;
    /// <summary>
    /// Supplies the fallback connection and the PageSize that ends the streaming loops.
    /// </summary>
    private readonly Company.ICompanyContext _companyContext;

    public DapperRepository(ILogger<DapperRepository<T>> logger, IDapperWrapper dapper, Sql.ISqlQueryProvider<T> queryProvider, Sql.ISqlServerPolicies policies,  Company.ICompanyContext companyContext) {
        _logger = logger;
        _dapper = dapper;
        _queryProvider = queryProvider;
        _policies = policies;
        _companyContext = companyContext;
    }
    /// <summary>
    /// Runs the provider's load query for the filter and optional ordering. It passes no parameters
    /// and uses a 30 second timeout. ToList runs inside the retry, so a failed attempt is repeated
    /// with a fresh query and its partial results are dropped.
    /// </summary>
    public async Task<List<T>> ReadAsync(Sql.SqlWhere sqlw, string? orderBy = null, IDbConnection? connection = default, CancellationToken cancellationToken = default) {
        // A connection passed by the caller wins over the context's connection. This lets a call
        // take part in the caller's own connection or session.
        if (connection == null) { connection = _companyContext.DbConnection; }
        var query = await _queryProvider.GetLoadQueryAsync(sqlw, orderBy)
                                        .ConfigureAwait(false);
        var qresult = await _policies.RetryTransient.ExecuteAsync(async () =>
                        (await _dapper.QueryAsync<T>(connection, query.Sql, null, 30, cancellationToken)
                                      .ConfigureAwait(false)).ToList())
                                     .ConfigureAwait(false);
        // Trimming runs once, on the list from the successful attempt.
        foreach (var item in qresult) { item.TrimStringProperties(); }
        return qresult;
    }
    /// <summary>
    /// Loads one page chosen by startIndex and pageSize. orderBy is required here, so the provider
    /// gets an ordering to page by.
    /// </summary>
    public async Task<List<T>> ReadPageAsync(Sql.SqlWhere sqlw, string orderBy, int pageSize, int startIndex, IDbConnection? connection = default, CancellationToken cancellationToken = default) {
        if (connection == null) { connection = _companyContext.DbConnection; }
        var query = await _queryProvider.GetPagedLoadQueryAsync(sqlw, orderBy, pageSize, startIndex)
                                        .ConfigureAwait(false);
        var qresult = await _policies.RetryTransient.ExecuteAsync(async () =>
                        (await _dapper.QueryAsync<T>(connection, query.Sql, null, 30, cancellationToken)
                                      .ConfigureAwait(false)).ToList())
                                     .ConfigureAwait(false);
        foreach (var item in qresult) { item.TrimStringProperties(); }
        return qresult;
    }
    /// <summary>
    /// Streams every row with no filter, using the same cursor paging as ReadAsAsyncEnumerableAsync
    /// with a null where clause.
    /// </summary>
    public IAsyncEnumerable<T> ReadAllAsync(IDbConnection? connection = default, CancellationToken cancellationToken = default) {
        return ReadAsAsyncEnumerableAsync(sqlw: default, connection, cancellationToken);
    }
    /// <summary>
    /// Streams the results of the provider's parameterised paged query. The timeout is 120 seconds
    /// per page, compared with 30 elsewhere. The provider is not given a page size here, yet the
    /// loop still stops on CompanyOptions.PageSize.
    /// </summary>
    public async IAsyncEnumerable<T> ReadRawSqlAsAsyncEnumerableAsync(Dictionary<string, object?>? parameters, IDbConnection? connection = default, [EnumeratorCancellation] CancellationToken cancellationToken = default) {
        if (connection == null) { connection = _companyContext.DbConnection; }
        // The list starts as null, so on the first pass recordList?.Last() passes a null cursor
        // and the provider builds the first page.
        List<T>? recordList = default;

        do {
            // The previous page's last record is the cursor for the next page, so each query
            // continues after that row rather than using an offset.
            var pagedQuery = await _queryProvider.GetPagedLoadQueryAsync(parameters!, recordList?.Last())
                                                 .ConfigureAwait(false);

            // Each page is fetched and retried on its own, so a transient failure on page three
            // repeats only page three.
            recordList = await _policies.RetryTransient.ExecuteAsync(async () =>
                                (await _dapper.QueryAsync<T>(connection, pagedQuery.Sql, pagedQuery.Parameters, 120, cancellationToken)
                                              .ConfigureAwait(false)).ToList())
                                       .ConfigureAwait(false);

            _logger.LogInformation($"{typeof(T).Name} query completed.");

            foreach (var record in recordList) {
                // This check stops the stream between rows even after a page has finished loading.
                // The query itself gets the token as well.
                cancellationToken.ThrowIfCancellationRequested();
                record.TrimStringProperties();
                yield return record;
            }

        }
        while (recordList.Count >= _companyContext.CompanyOptions.PageSize);
    }

    /// <summary>
    /// Same cursor loop as the raw SQL reader, but it passes the page size and filter to the
    /// provider explicitly. Example: with PageSize 500 and 1,230 matching rows, pages of 500, 500
    /// and 230 are fetched, and the loop stops after the third page because 230 &lt; 500. With
    /// exactly 1,000 rows, a third query returns 0 rows and ends the loop.
    /// </summary>
    public async IAsyncEnumerable<T> ReadAsAsyncEnumerableAsync(Sql.SqlWhere? sqlw, IDbConnection? connection = default, [EnumeratorCancellation] CancellationToken cancellationToken = default) {
        if (connection == null) { connection = _companyContext.DbConnection; }
        List<T>? recordList = default;

        do {
            var pagedQuery = await _queryProvider.GetPagedLoadQueryAsync(_companyContext.CompanyOptions.PageSize, recordList?.Last(), sqlw!)
                                                 .ConfigureAwait(false);

            recordList = await _policies.RetryTransient.ExecuteAsync(async () =>
                                (await _dapper.QueryAsync<T>(connection, pagedQuery.Sql, pagedQuery.Parameters, 30, cancellationToken)
                                              .ConfigureAwait(false)).ToList())
                                       .ConfigureAwait(false);

            _logger.LogInformation($"{typeof(T).Name} query completed.");

            foreach (var record in recordList) {
                cancellationToken.ThrowIfCancellationRequested();
                record.TrimStringProperties();
                yield return record;
            }

        }
        while (recordList.Count >= _companyContext.CompanyOptions.PageSize);
    }

    /// <summary>
    /// Returns the single integer produced by the provider's count query for the filter.
    /// </summary>
    public async Task<int> GetCountAsync(Sql.SqlWhere sqlw, IDbConnection? connection = default, CancellationToken cancellationToken = default) {
        if (connection == null) { connection = _companyContext.DbConnection; }
        var query = await _queryProvider.GetCountQueryAsync(sqlw)
                                        .ConfigureAwait(false);
        return await _policies.RetryTransient.ExecuteAsync(async () =>
                    await _dapper.QuerySingleAsync<int>(connection, query.Sql, null, 30, cancellationToken)
                                 .ConfigureAwait(false))
                             .ConfigureAwait(false);
    }

    /// <summary>
    /// Runs the provider's insert-or-update statement for one entity.
    /// </summary>
    public async Task SaveAsync(T entity, IDbConnection? connection = default, CancellationToken cancellationToken = default) {
        if (connection == null) { connection = _companyContext.DbConnection; }
        var query = await _queryProvider.GetInsertOrUpdateQueryAsync(entity)
                                        .ConfigureAwait(false);

        // Entities with a Guid Id read back the Guid the statement returns and store it in Id. All
        // other entities run as a plain command.
        if (entity is Models.IGuidId guidEntity) {
            await _policies.RetryTransient.ExecuteAsync(async () => {
                // The assignment is inside the retry, so Id is set only from an attempt that
                // succeeds.
                guidEntity.Id = await _dapper.QuerySingleAsync<Guid>(connection, query.Sql, query.Parameters, 30, cancellationToken)
                                             .ConfigureAwait(false);
            })
            .ConfigureAwait(false);
        } else {
            await _policies.RetryTransient.ExecuteAsync(async () => {
                        await _dapper.ExecuteAsync(connection, query.Sql, query.Parameters, 30, cancellationToken)
                                     .ConfigureAwait(false);
            })
            .ConfigureAwait(false);
        }
    }
    /// <summary>
    /// The whole list goes to the database as one statement, so a retry re-sends every entity.
    /// </summary>
    public async Task BulkSaveAsync(List<T> entities, IDbConnection? connection = default, CancellationToken cancellationToken = default) {
        if (connection == null) { connection = _companyContext.DbConnection; }

        var query = await _queryProvider.GetBulkInsertOrUpdateQueryAsync(entities)
                                        .ConfigureAwait(false);

        await _policies.RetryTransient.ExecuteAsync(async () => {
            await _dapper.ExecuteAsync(connection, query.Sql, query.Parameters, 30, cancellationToken)
                         .ConfigureAwait(false);
        })
        .ConfigureAwait(false);
    }

    /// <summary>
    /// Deletes the row the provider's delete query targets for this entity. The retry repeats the
    /// whole delete if it fails transiently.
    /// </summary>
    public async Task DeleteAsync(T entity, IDbConnection? connection = default, CancellationToken cancellationToken = default) {
        if (connection == null) { connection = _companyContext.DbConnection; }
        var query = await _queryProvider.GetDeleteQueryAsync(entity)
                                        .ConfigureAwait(false);

        await _policies.RetryTransient.ExecuteAsync(async () => {
                await _dapper.ExecuteAsync(connection, query.Sql, query.Parameters, 30, cancellationToken)
                             .ConfigureAwait(false);
        })
        .ConfigureAwait(false);

    }
}
