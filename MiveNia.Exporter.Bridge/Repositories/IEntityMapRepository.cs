using MiveNia.Exporter.Core.Repositories;

namespace MiveNia.Exporter.Bridge.Repositories
{
	/// <summary>
	/// Repository whose saves of map entities go to the entity map.
	/// </summary>
	public interface IEntityMapRepository<T> : IRepository<T>
	{
	}
}
