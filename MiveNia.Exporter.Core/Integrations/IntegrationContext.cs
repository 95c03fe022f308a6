/*
 * Lets an integration context stand in for a company context. The company name, options, database
 * connection and the GP and SQL Server version lookups all pass straight through to the wrapped
 * company context, so a subclass only supplies its options of type T.
 */
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.Configuration;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.Integrations
{
    public abstract class IntegrationContext<T> : IIntegrationContext<T>, ICompanyContext
    {
        private readonly ICompanyContext _companyContext;


        protected IntegrationContext(ICompanyContext companyContext)
        {
            _companyContext = companyContext;
        }

        public string CompanyName => _companyContext.CompanyName;
        public CompanyOptions CompanyOptions => _companyContext.CompanyOptions;
        public DbConnection DbConnection => _companyContext.DbConnection;
        public abstract T IntegrationOptions { get; }

        public Task<string> GetGpVersion(CancellationToken cancellationToken = default) => _companyContext.GetGpVersion(cancellationToken);

        public Task<string> GetSqlServerVersion(CancellationToken cancellationToken = default) => _companyContext.GetSqlServerVersion(cancellationToken);
    }
}
