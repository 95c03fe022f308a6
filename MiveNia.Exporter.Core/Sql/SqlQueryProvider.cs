/*
 * Builds SQL Server query text and parameters for one entity type. Insert-or-update and delete
 * statements come from embedded SQL resources named after the type. Load, count and the paged
 * loads wrap a per-type load statement, or a default select from the spexp schema, in outer
 * SELECTs. Key and OrderBy attributes are read once in the constructor and decide both the keyset
 * seek predicate and which property values become named parameters. Each parameter dictionary maps
 * "@Column" to a value read from an entity by reflection, or to a type default when there is no
 * entity.
 */
using Dapper;
using MiveNia.Exporter.Core.Sql.Attributes;
using MiveNia.Exporter.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.Sql
{
    public class SqlQueryProvider<T> :  ISqlQueryProvider<T>
        where T : class
    {
        private const string Schema = "spexp";

        protected readonly IEmbeddedResourceReader _resourceReader;
        private readonly string[] _keys;
        private readonly SortedDictionary<string, Sort> _orderBys;

        /// <summary>
        /// Throws ArgumentException when T has no Key property, because GetKeyNames requires at
        /// least one.
        /// </summary>
        public SqlQueryProvider(IEmbeddedResourceReader resourceReader)
        {
            _resourceReader = resourceReader;
            _keys = KeyAttribute.GetKeyNames<T>();
            _orderBys = OrderByAttribute.GetOrderByDictionary<T>();
        }

        public virtual async Task<Query> GetInsertOrUpdateQueryAsync(T entity)
        {
            var query = new Query();
            // The resource name comes from the entity's runtime type, so an entity of type
            // Customer reads "InsertOrUpdate.Customer.sql" even when T is a base type.
            query.Sql = await _resourceReader.GetEmbeddedResourceAsync($"InsertOrUpdate.{entity.GetType().Name}.sql")
                .ConfigureAwait(false);
            // With no column names given, every readable and writable property that is not marked
            // NotMapped becomes a parameter.
            query.Parameters = BuildParameters(entity);
            return query;
        }

        public virtual async Task<Query> GetBulkInsertOrUpdateQueryAsync(List<T> entities)
        {
            // A null or empty list returns empty SQL and no parameters, so entities[0] below
            // always exists.
            if (entities is null || entities.Count is 0)
                return new Query()
                {
                    Sql = string.Empty
                };

            var query = new Query();
            query.Sql = await _resourceReader.GetEmbeddedResourceAsync($"InsertOrUpdate.Bulk.{entities[0].GetType().Name}.sql")
                .ConfigureAwait(false);
            // All rows travel in one table-valued parameter typed after T, while the resource name
            // uses the first entity's runtime type.
            query.Parameters = BuildDataTableParameters<T>(entities);
            return query;
        }

        private Task<string> GetLoadSqlAsync()
        {
            var name = typeof(T).Name;
            // Passed to the resource reader as the second argument; NOLOCK reads without taking
            // shared locks.
            var defaultSql = $"SELECT * FROM {Schema}.{name} WITH (NOLOCK)";
            string fileName = $"Load.{name}.sql";
            return _resourceReader.GetEmbeddedResourceAsync(fileName, defaultSql);
        }

        public async Task<Query> GetLoadQueryAsync(SqlWhere sqlw, string orderBy = null)
        {
            string sql = await GetLoadSqlAsync()
                .ConfigureAwait(false);

            // Nesting the load SQL as a derived table lets WHERE and ORDER BY refer to its result
            // columns. The newlines keep a trailing "--" comment in the load SQL from swallowing
            // the closing parenthesis.
            var sb = new StringBuilder($"SELECT * FROM (\r\n{sql}\r\n) AS mainQuery");
            // A null SqlWhere, or one that renders as blank, adds no WHERE clause; orderBy is
            // inserted verbatim.
            var where = sqlw?.ToString();
            if (!string.IsNullOrWhiteSpace(where))
                sb.Append($" WHERE {where}");
            if (!string.IsNullOrWhiteSpace(orderBy))
                sb.Append($" ORDER BY {orderBy}");

            return new Query
            {
                Sql = sb.ToString(),
            };
        }

        public async Task<Query> GetPagedLoadQueryAsync(SqlWhere sqlw, string orderBy, int pageSize, int startIndex)
        {
            string sql = await GetLoadSqlAsync()
                .ConfigureAwait(false);

            var where = sqlw?.ToString();
            string whereClause;
            if (!string.IsNullOrWhiteSpace(where))
                whereClause = " WHERE " + where;
            else
                whereClause = string.Empty;

            // ROW_NUMBER starts at 1, so startIndex is a 1-based row number: startIndex 51 with
            // pageSize 50 selects rows 51 through 100. The filter sits inside the numbering, so
            // only matching rows are counted.
            var finalSql = $"SELECT *\nFROM\n(\n    SELECT *, ROW_NUMBER() OVER (ORDER BY {orderBy}) AS RowNumber\n    FROM\n    (\n{sql}\n    ) AS mainQuery{whereClause}    \n) AS mainQueryWithRowNumber\nWHERE RowNumber BETWEEN {startIndex} AND {startIndex + pageSize - 1}\nORDER BY {orderBy}";

            return new Query
            {
                Sql = finalSql,
            };
        }

        /// <summary>
        /// Returns the load SQL unchanged with the caller's parameters. When last is given, its
        /// OrderBy property values are then applied through UpdateParameters; when last is null,
        /// BuildParameterNoDefaults returns an empty dictionary and the caller's parameters stand
        /// as they are.
        /// </summary>
        public async Task<Query> GetPagedLoadQueryAsync(Dictionary<string, object> parameters, T last = null)
        {
            string sql = await GetLoadSqlAsync()
                .ConfigureAwait(false);

            var query = new Query
            {
                Sql = sql,
            };
            query.AddParameters(parameters);
            var orderByParams = BuildParameterNoDefaults(last, _orderBys.Select(x => x.Key).ToArray());
            query.UpdateParameters(orderByParams);
            return query;
        }

        /// <summary>
        /// Keyset paging: pass the last row of the previous page to get the next pageSize rows
        /// after it, or null for the first page. Rows are sorted by the OrderBy columns and then
        /// the key columns, so the key breaks ties and no row repeats or goes missing between
        /// pages.
        /// </summary>
        public async Task<Query> GetPagedLoadQueryAsync(int pageSize, T last = null, SqlWhere sqlw = null)
        {
            string sql = await GetLoadSqlAsync()
                .ConfigureAwait(false);

            var where = sqlw?.ToString();
            string sqlWhereAndOrderBy;
            if (string.IsNullOrWhiteSpace(where))
                sqlWhereAndOrderBy = $"SELECT TOP {pageSize} * FROM (\r\n{sql}\r\n) AS mainQuery";
            else
                sqlWhereAndOrderBy = $"SELECT TOP {pageSize} * FROM (SELECT * FROM (\r\n{sql}\r\n) AS innerQuery WHERE {where}\r\n) AS mainQuery";

            // Each entry renders as "Column Direction" using the Sort member's name, for example
            // "Created Desc".
            var orderBy = string.Join(", ", _orderBys.Select(z => $"{z.Key} {z.Value}")) ?? "";
            var keys = string.Join(", ", _keys) ?? "";
            var sortKeys = keys;
            if (!string.IsNullOrWhiteSpace(orderBy))
                sortKeys = string.Join(", ", orderBy, keys) ?? "";
            var seekPredicate = BuildSeekPredicate();

            // On the first page, key parameters get GetDefault values, so an ascending "key >
            // @key" term admits every row above that minimum.
            var keyParams = BuildParameters(last, _keys);
            var orderByParams = BuildOrderByParameters(last, _orderBys.Select(x => x.Key).ToArray());
            var finalQuery = new Query
            {
                Sql = $"{sqlWhereAndOrderBy} WHERE {seekPredicate} ORDER BY {sortKeys}"
            };
            finalQuery.AddParameters(keyParams);
            finalQuery.AddParameters(orderByParams);

            return finalQuery;
        }

        public virtual async Task<Query> GetDeleteQueryAsync(T entity)
        {
            var query = new Query();
            // Delete parameters default to the key columns.
            query.Sql = await _resourceReader.GetEmbeddedResourceAsync($"Delete.{entity.GetType().Name}")
                .ConfigureAwait(false);
            query.Parameters = BuildDeleteParameters(entity);
            return query;
        }

        public async Task<Query> GetCountQueryAsync(SqlWhere sqlw)
        {
            string sql = await GetLoadSqlAsync()
                .ConfigureAwait(false);

            var sb = new StringBuilder($"SELECT COUNT(*) FROM (\r\n{sql}\r\n) AS mainQuery");
            var where = sqlw?.ToString();
            if (!string.IsNullOrWhiteSpace(where))
                sb.Append($" WHERE {where}");

            return new Query
            {
                Sql = sb.ToString(),
            };
        }

        protected string BuildSeekPredicate()
        {
            var sb = new StringBuilder();
            var processedKeys = new List<string>();
            foreach (var orderBy in _orderBys)
            {
                AddSeekPredicateOperators(processedKeys, sb, orderBy.Key);
            }
            foreach (var key in _keys)
            {
                AddSeekPredicateOperators(processedKeys, sb, key);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Appends the term for key and only then records key, so processedKeys holds exactly the
        /// columns already emitted, in order; only the first term has no leading OR.
        /// </summary>
        protected void AddSeekPredicateOperators(List<string> processedKeys, StringBuilder sb, string key)
        {
            if (processedKeys.Count > 0)
            {
                sb.Append(" OR (");
                foreach (var processedKey in processedKeys)
                {
                    sb.Append($"{processedKey} = @{processedKey} AND ");
                }
            }
            else
                sb.Append("(");

            // A descending column seeks below the last row; its null on the first page lets every
            // row in.
            if (_orderBys.TryGetValue(key, out var sort) && sort is Sort.Desc)
                sb.Append($"({key} < @{key} OR @{key} IS NULL))");
            else
                sb.Append($"{key} > @{key})");
            processedKeys.Add(key);
        }

        /// <summary>
        /// Unlike BuildParameters, a null object yields an empty dictionary instead of defaults.
        /// Each name must be a public property of the object's runtime type.
        /// </summary>
        protected IDictionary<string, object> BuildParameterNoDefaults(T obj, params string[] columnNames)
        {
            var dic = new Dictionary<string, object>();
            if (obj is null)
                return dic;

            foreach (var columnName in columnNames)
            {
                var value = obj.GetType().GetProperty(columnName).GetValue(obj, null);
                dic.Add("@" + columnName, value);
            }
            return dic;
        }

        protected IDictionary<string, object> BuildParameters(T obj, params string[] columnNames)
        {
            var dic = new Dictionary<string, object>();
            if (columnNames is null || columnNames.Length is 0)
                columnNames = obj.GetType().GetProperties()
                    .Where(pi => pi.CanRead && pi.CanWrite && !Attribute.IsDefined(pi, typeof(System.ComponentModel.DataAnnotations.Schema.NotMappedAttribute)))
                    .Select(z => z.Name)
                    .ToArray();
            foreach (var columnName in columnNames)
            {
                var value = obj == null ? GetDefault(typeof(T).GetProperty(columnName).PropertyType) : obj.GetType().GetProperty(columnName).GetValue(obj, null);
                dic.Add("@" + columnName, value);
            }
            return dic;
        }

        protected IDictionary<string, object> BuildDataTableParameters<TTableType>(List<T> entities, params string[] columnNames)
        {
            var dic = new Dictionary<string, object>();
            var dataTable = new DataTable();
            PropertyInfo[] pinfos;
            if (columnNames is null || columnNames.Length is 0)
            {
                // Properties are sorted by name, so DataTable columns and row values follow
                // alphabetical order. A table-valued parameter is matched by position, so the SQL
                // table type's columns must be in that same order.
                pinfos = entities[0].GetType().GetProperties()
                    .Where(pi => pi.CanRead && pi.CanWrite && !Attribute.IsDefined(pi, typeof(System.ComponentModel.DataAnnotations.Schema.NotMappedAttribute)))
                    .OrderBy(pi => pi.Name)
                    .ToArray();
            }
            else
            {
                var columnHash = columnNames.ToHashSet();
                pinfos = entities[0].GetType().GetProperties()
                    .Where(pi => columnHash.Contains(pi.Name))
                    .OrderBy(pi => pi.Name)
                    .ToArray();
            }

            foreach (var pi in pinfos)
            {
                dataTable.Columns.Add(pi.Name);
            }

            foreach (var entity in entities)
            {
                var rowValues = new List<object>();
                foreach (var pi in pinfos)
                {
                    var value = pi.GetValue(entity, null);
                    // Enum values are stored as int rather than as the enum object.
                    if (value?.GetType().IsEnum is true)
                        value = (int)value;
                    rowValues.Add(value);
                }
                dataTable.Rows.Add(rowValues.ToArray());
            }

            // The whole DataTable becomes the single parameter "@DataTable", typed as the spexp
            // table type named after TTableType.
            dic.Add("@DataTable", dataTable.AsTableValuedParameter($"[{Schema}].[{typeof(TTableType).Name}]"));

            return dic;
        }

        protected IDictionary<string, object> BuildOrderByParameters(T obj, params string[] columnNames)
        {
            var dic = new Dictionary<string, object>();
            if (columnNames is null || columnNames.Length is 0)
                return dic;

            foreach (var columnName in columnNames)
            {
                // A descending column has no lowest value to seek from, so the first page gets null.
                var value = obj == null ? (_orderBys.TryGetValue(columnName, out var sort) && sort is Sort.Desc ? null : GetDefault(typeof(T).GetProperty(columnName).PropertyType)) : obj.GetType().GetProperty(columnName).GetValue(obj, null);
                dic.Add("@" + columnName, value);
            }
            return dic;
        }

        protected IDictionary<string, object> BuildDeleteParameters(T obj, params string[] columnNames)
        {
            var dic = new Dictionary<string, object>();
            if (columnNames is null || columnNames.Length is 0)
                columnNames = _keys;
            foreach (var columnName in columnNames)
            {
                // A null object sends an empty string for every column.
                var value = obj == null ? string.Empty : obj.GetType().GetProperty(columnName).GetValue(obj, null);
                dic.Add("@" + columnName, value);
            }
            return dic;
        }

        /// <summary>
        /// Supplies first-page seek values. DateTime maps to a DateTimeOffset at
        /// SqlDateTime.MinValue, the earliest date a SQL Server datetime holds. Other value types
        /// map to their zero value, and reference types such as string map to an empty string.
        /// </summary>
        protected object GetDefault(Type t)
        {
            if (t == typeof(DateTime))
            {
                var min = System.Data.SqlTypes.SqlDateTime.MinValue;
                return new DateTimeOffset(min.Value);
            }
            if (t.IsValueType)
                return Activator.CreateInstance(t);
            return string.Empty;
        }

    }
}
