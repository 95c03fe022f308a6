/*
 * Builds a new CompanyContext for a named company from shared services and gives it its own
 * logger. It initializes the context before returning it, so callers get a context whose name is
 * set and whose connection has already been attempted.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.Licensing;
using MiveNia.Exporter.Core.Sql;

namespace MiveNia.Exporter.Core.Company
{
    public class CompanyContextFactory : ICompanyContextFactory
    {
        private readonly ILoggerFactory _loggerFactory;
        private readonly IOptionsMonitor<CompanyOptionsDictionary> _companies;
        private readonly IDbConnectionFactory _dbConnectionFactory;
        private readonly ILicenseManager _licenseManager;

        public CompanyContextFactory(
            ILoggerFactory loggerFactory,
            IOptionsMonitor<CompanyOptionsDictionary> companies,
            IDbConnectionFactory dbConnectionFactory,
            ILicenseManager licenseManager)
        {
            _loggerFactory = loggerFactory;
            _companies = companies;
            _dbConnectionFactory = dbConnectionFactory;
            _licenseManager = licenseManager;
        }

        public ICompanyContext Create(string companyName)
        {
            // Each call makes a new context and nothing is cached. The caller must dispose the
            // returned context, since it may hold an open connection.
            var context = new CompanyContext(_loggerFactory.CreateLogger<CompanyContext>(), _companies, _dbConnectionFactory, _licenseManager);

            context.Initialize(companyName);

            return context;
        }
    }
}
