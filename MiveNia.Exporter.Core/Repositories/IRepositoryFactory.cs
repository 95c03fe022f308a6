/*
 * Creates a typed repository bound to the named company.
 */
using Dapper;

namespace MiveNia.Exporter.Core.Repositories
{
    public interface IRepositoryFactory
    {
        IRepository<T> Create<T>(string companyName) where T: class;
    }
}
