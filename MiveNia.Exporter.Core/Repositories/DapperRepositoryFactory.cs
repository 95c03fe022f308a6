/*
 * Builds company-bound Dapper repositories: each Create call returns a new repository for entity
 * type T that shares the injected Dapper wrapper and SQL policies, gets a query provider created
 * for T, and gets a company context created from the given company name.
 */
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.Sql;

namespace MiveNia.Exporter.Core.Repositories
{
    public class DapperRepositoryFactory : IRepositoryFactory
    {
        private readonly ILoggerFactory _loggerFactory;
        private readonly IDapperWrapper _dapperWrapper;
        private readonly ISqlServerPolicies _policies;
        private readonly ISqlQueryProviderFactory _queryProviderFactory;
        private readonly ICompanyContextFactory _contextFactory;

        public DapperRepositoryFactory(ILoggerFactory loggerFactory, IDapperWrapper dapperWrapper, ISqlQueryProviderFactory queryProviderFactory, ISqlServerPolicies policies, ICompanyContextFactory contextFactory)
        {
            _loggerFactory = loggerFactory;
            _dapperWrapper = dapperWrapper;
            _policies = policies;
            _queryProviderFactory = queryProviderFactory;
            _contextFactory = contextFactory;
        }

        public IRepository<T> Create<T>(string companyName) where T : class
        {
            // Nothing is cached, so two calls with the same type and company give separate
            // repositories.
            return new DapperRepository<T>(_loggerFactory.CreateLogger<DapperRepository<T>>(), _dapperWrapper, _queryProviderFactory.Create<T>(), _policies, _contextFactory.Create(companyName));
        }
    }
}
