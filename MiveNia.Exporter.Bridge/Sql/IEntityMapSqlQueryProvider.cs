using MiveNia.Exporter.Core.Sql;

namespace MiveNia.Exporter.Bridge.Sql
{
	/// <summary>
	/// Query provider that sends writes of map entities to the entity-map scripts.
	/// </summary>
	public interface IEntityMapSqlQueryProvider<T> : ISqlQueryProvider<T> where T : class
	{
	}
}
