/*
 * Query provider that uses embedded SQL resources named after IBridgeEntityMap for records that
 * implement it, and falls back to the base provider for everything else. Parameters are built only
 * from that interface's property names, which are read once per provider instance.
 */
using System.Linq;
using System.Threading.Tasks;
using MiveNia.Exporter.Bridge.Models;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Utilities;

namespace MiveNia.Exporter.Bridge.Sql
{
	public class EntityMapSqlQueryProvider<T> : SqlQueryProvider<T>, IEntityMapSqlQueryProvider<T> where T : class
	{
		private readonly string[] _entityMapProperties;

		public EntityMapSqlQueryProvider(IEmbeddedResourceReader resourceReader) : base(resourceReader)
		{
			// GetProperties on an interface returns only the members it declares itself, not those
			// of interfaces it inherits.
			_entityMapProperties = typeof(IBridgeEntityMap).GetProperties()
				.Select(z => z.Name)
				.ToArray();
		}

		public override async Task<Query> GetInsertOrUpdateQueryAsync(T entity)
		{
			if (entity is IBridgeEntityMap)
			{
				return new Query
				{
					Sql = await _resourceReader.GetEmbeddedResourceAsync($"InsertOrUpdate.{typeof(IBridgeEntityMap).Name}.sql").ConfigureAwait(false),
					Parameters = BuildParameters(entity, _entityMapProperties)
				};
			}

			return await base.GetInsertOrUpdateQueryAsync(entity).ConfigureAwait(false);
		}

		public override async Task<Query?> GetBulkInsertOrUpdateQueryAsync(List<T> entities)
		{
			// A null or empty list gets a query with empty SQL instead of null.
			if (entities == null || entities.Count == 0)
			{
				return new Query { Sql = string.Empty };
			}

			// The first element decides the query for the whole list.
			if (entities[0] is IBridgeEntityMap)
			{
				return new Query
				{
					Sql = await _resourceReader.GetEmbeddedResourceAsync($"InsertOrUpdate.Bulk.{typeof(IBridgeEntityMap).Name}.sql").ConfigureAwait(false),
					Parameters = BuildDataTableParameters<IBridgeEntityMap>(entities, _entityMapProperties)
				};
			}

			return await base.GetBulkInsertOrUpdateQueryAsync(entities).ConfigureAwait(false);
		}

		public override async Task<Query> GetDeleteQueryAsync(T entity)
		{
			if (entity is IBridgeEntityMap)
			{
				return new Query
				{
					Sql = await _resourceReader.GetEmbeddedResourceAsync($"Delete.{typeof(IBridgeEntityMap).Name}").ConfigureAwait(false),
					Parameters = BuildDeleteParameters(entity, _entityMapProperties)
				};
			}

			return await base.GetDeleteQueryAsync(entity).ConfigureAwait(false);
		}
	}
}
