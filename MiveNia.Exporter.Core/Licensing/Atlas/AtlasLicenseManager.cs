/*
 * Answers whether a company is licensed for an integration in four steps. It maps the integration
 * id to a software number, takes the company's site name from GP setup information, and fetches
 * that site's license records through a retrying licensing call. Setup information is gathered
 * once per company and reused by the GP and SQL Server version lookups. License lists stay cached
 * per company and software until Refresh drops them, but expiration is rechecked on every call.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Nito.AsyncEx;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.GP.Utilities;
using MiveNia.Licensing.Data;
using MiveNia.Licensing.Misc;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.Licensing.Atlas
{
    public class AtlasLicenseManager : ILicenseManager
    {
        private readonly LicensingRetryPolicy _retryPolicy;
        private readonly ILogger<AtlasLicenseManager> _logger;
        private readonly IOptionsMonitor<CompanyOptionsDictionary> _companies;
        private readonly IEnumerable<SpSoftwareMap> _spSoftwareMaps;
        /// <summary>
        /// Maps each company name to its software numbers and their fetched records. A failed fetch
        /// caches an empty list, so that software reads as unlicensed until Refresh.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<SPSoftware, List<AtlasLicenseRecord>>> _licenseCache = new();
        /// <summary>
        /// Holds one lazy setup lookup per company, shared by concurrent callers. Refresh does not
        /// clear it, so it lasts as long as this manager.
        /// </summary>
        private readonly ConcurrentDictionary<string, AsyncLazy<GpSetupInformation>> _gpSetupInformationCache = new();

        public AtlasLicenseManager(
            ILogger<AtlasLicenseManager> logger,
            LicensingRetryPolicy retryPolicy,
            IOptionsMonitor<CompanyOptionsDictionary> companies,
            IEnumerable<SpSoftwareMap> spSoftwareMaps)
        {
            _retryPolicy = retryPolicy;
            _logger = logger;
            _companies = companies;
            _spSoftwareMaps = spSoftwareMaps;
        }
        public Task<bool> IsLicensedAsync(string companyName, string integrationId, CancellationToken cancellationToken = default)
        {
            // The first registered map with a matching integration id wins. A missing map is
            // thrown as a configuration error rather than answered as unlicensed.
            var map = _spSoftwareMaps.FirstOrDefault(z => z.IntegrationId == integrationId);

            if (map is null)
            {
                throw new InvalidOperationException($"An {nameof(SpSoftwareMap)} for the provided integrationId has not been registered");
            }

            return IsLicensedAsync(companyName, map.SPSoftware);
        }

        public void Refresh(string companyName = null)
        {
            // A null or blank name drops every company's cached licenses. Otherwise only that
            // company's entry goes, and its next check fetches again.
            if (string.IsNullOrWhiteSpace(companyName))
            {
                _licenseCache.Clear();
            }
            else
            {
                _licenseCache.Remove(companyName, out _);
            }
        }

        private async Task<bool> IsLicensedAsync(string companyName, SPSoftware software, int? moduleId = default)
        {
            await Task.CompletedTask.ConfigureAwait(false);

            // Reads the company's configured options and discards the result, so a failing lookup
            // for this company surfaces here before any database or licensing call.
            _ = _companies.CurrentValue[companyName].ConnectionString;

            var siteName = await GetSiteName(companyName).ConfigureAwait(false);

            // Only the fetched list is cached, not the filtered result, so each call compares
            // expiration with the current UTC time.
            var licenses = _licenseCache.GetOrAdd(companyName, static _ => new ConcurrentDictionary<SPSoftware, List<AtlasLicenseRecord>>())
                .GetOrAdd(software, _ => ObtainLicenses(siteName, software))
                .Where(z => z.Expiration_Date >= DateTimeOffset.UtcNow)
                .ToList();

            // Without a module id, as from the public overload, any unexpired record for the
            // software counts.
            return moduleId.HasValue
                ? licenses.Any(z => z.Module_ID == moduleId)
                : licenses.Count > 0;
        }

        private async Task<GpSetupInformation> GetGpSetupInformation(string companyName)
        {
            // This is read on every call, but only the first call for a company builds the lazy
            // lookup, so that call's connection string is the one used.
            var connectionString = _companies.CurrentValue[companyName].ConnectionString;

            return await _gpSetupInformationCache.GetOrAdd(companyName, (_) =>
            {
                return new AsyncLazy<GpSetupInformation>(async () =>
                {
                    using var conn = new SqlConnection(connectionString);
                    await conn.OpenAsync()
                        .ConfigureAwait(false);
                    return await GpSetupInformation.GatherSetupInformationAsync(conn)
                        .ConfigureAwait(false);
                });
            }).ConfigureAwait(false);
        }

        private List<AtlasLicenseRecord> ObtainLicenses(string siteName, SPSoftware software)
        {
            try
            {
                var connector = new AtlasLicenseConnector();
                _retryPolicy.Policy.Execute(() =>
                    LicenseHelper.ObtainLicenses(siteName, (int)software, out _, connector));
                return connector.LicenseRecords;
            }
            catch (LicensingException error)
            {
                // A LicensingException that the policy does not retry, or that outlasts its
                // retries, is logged at debug level and becomes an empty list.
                _logger.LogDebug($"{software}: {error.Message}");
            }

            return new List<AtlasLicenseRecord>();
        }

        private async Task<string> GetSiteName(string companyName)
        {
            try
            {
                var gpSetupInfo = await GetGpSetupInformation(companyName).ConfigureAwait(false);

                // A blank site name is logged but still returned. Any exception is logged and
                // yields null, so the license fetch then runs with a null site name.
                if (string.IsNullOrWhiteSpace(gpSetupInfo.SiteName))
                {
                    _logger.LogWarning("Failed to get site name.");
                }

                return gpSetupInfo.SiteName;
            }
            catch (Exception error)
            {
                _logger.LogError(error, "Failed to get site name.");
            }

            return default;
        }

        public async Task<string> GetGpVersion(string companyName, CancellationToken cancellationToken = default)
        {
            // Unlike GetSiteName, the version lookups let setup failures reach the caller.
            var gpSetupInfo = await GetGpSetupInformation(companyName).ConfigureAwait(false);
            return gpSetupInfo.GreatPlainsVersion.ToString();
        }

        public async Task<string> GetSqlServerVersion(string companyName, CancellationToken cancellationToken = default)
        {
            var gpSetupInfo = await GetGpSetupInformation(companyName).ConfigureAwait(false);
            return gpSetupInfo.SQLServer;
        }
    }
}
