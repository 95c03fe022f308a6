/*
 * Holds the state for one company: a name set once by Initialize, the options looked up for that
 * name, and a database connection opened from those options. Initialize must run before the other
 * members are useful. The version queries go to the license manager, keyed by the name. Dispose
 * releases the connection if one was opened.
 */
using System;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.Licensing;
using MiveNia.Exporter.Core.Sql;

namespace MiveNia.Exporter.Core.Company
{
    public class CompanyContext : ICompanyContext, ICompanyContextInitializer, IDisposable
    {
        private readonly ILogger<CompanyContext> _logger;
        private readonly IOptionsMonitor<CompanyOptionsDictionary> _companies;
        private readonly IDbConnectionFactory _dbConnectionFactory;
        private readonly ILicenseManager _licenseManager;

        public CompanyContext(
            ILogger<CompanyContext> logger,
            IOptionsMonitor<CompanyOptionsDictionary> companies,
            IDbConnectionFactory dbConnectionFactory,
            ILicenseManager licenseManager)
        {
            _logger = logger;
            _companies = companies;
            _dbConnectionFactory = dbConnectionFactory;
            _licenseManager = licenseManager;
        }

        public void Initialize(string companyIdentifier)
        {
            // The guard checks the name, so a call with a null or blank identifier leaves the
            // context open to another Initialize.
            if (!string.IsNullOrWhiteSpace(CompanyName))
            {
                throw new InvalidOperationException("Already initialized.");
            }

            // The name is set before the connection attempt, so a failed connection still counts
            // as initialized.
            CompanyName = companyIdentifier;

            try
            {
                DbConnection = _dbConnectionFactory.OpenConnection(CompanyOptions.ConnectionString);
            }
            catch (Exception)
            {
                // A failed open is logged at debug level and swallowed, which leaves DbConnection
                // null; code using the connection has to allow for that.
                _logger.LogDebug("DbConnection failed to initialize.");
            }
        }

        public string CompanyName { get; private set; }
        /// <summary>
        /// The value is read through CurrentValue on each access, so a configuration reload is seen
        /// without initializing the context again.
        /// </summary>
        public CompanyOptions CompanyOptions => _companies.CurrentValue[CompanyName];
        public DbConnection DbConnection { get; private set; }

        public Task<string> GetGpVersion(CancellationToken cancellationToken = default)
        {
            return _licenseManager.GetGpVersion(CompanyName, cancellationToken);
        }

        public Task<string> GetSqlServerVersion(CancellationToken cancellationToken = default)
        {
            return _licenseManager.GetSqlServerVersion(CompanyName, cancellationToken);
        }

        public void Dispose()
        {
            DbConnection?.Dispose();
        }
    }
}
