/*
 * Manages companies stored in configuration. It checks whether a company exists and saves its
 * connection string to the Windows registry or to appsettings JSON. It runs database migrations
 * and keeps an in-memory initialization status for each company. Resetting a company stops its
 * scheduler jobs, can roll back its schema, and removes it from every store. The save and reset
 * paths reload the configuration root after writing, so the options monitor sees the change; this
 * relies on the injected IConfiguration being an IConfigurationRoot.
 */
using FluentMigrator.Runner.Exceptions;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Quartz;
using Quartz.Impl.Matchers;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.Quartz;
using MiveNia.Exporter.Core.FluentMigrator;
using MiveNia.Exporter.Core.Sql;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Data.Common;
using MiveNia.Exporter.Core.Configuration.Registry;
using MiveNia.Exporter.Core.Configuration.Json;
using MiveNia.Exporter.Core.Configuration.Sql;

namespace MiveNia.Exporter.Core.Company
{
    public class CompanyInitializer : ICompanyInitializer, IInitializer
    {
        private readonly ILogger<CompanyInitializer> _logger;
        private readonly IConfiguration _configuration;
        private readonly IOptionsMonitor<CompanyOptionsDictionary> _companies;
        private readonly IMigrationRunnerFactory _migrationRunnerFactory;
        private readonly IConnectionStringProtocolResolver _protocolResolver;
        private readonly IRegistryService _registryService;
        private readonly IAppSettingsJsonWriterService _jsonWriter;
        private readonly ISchedulerFactory _schedulerFactory;

        /// <summary>
        /// This is the status cache for each company; a company with no entry is treated as
        /// NotReady.
        /// </summary>
        private readonly ConcurrentDictionary<string, InitializationStatus> _statuses = new ConcurrentDictionary<string, InitializationStatus>();

        public CompanyInitializer(
            ILogger<CompanyInitializer> logger,
            IConfiguration configuration,
            IOptionsMonitor<CompanyOptionsDictionary> companies,
            IMigrationRunnerFactory migrationRunnerFactory,
            IConnectionStringProtocolResolver protocolResolver,
            IRegistryService registryService,
            IAppSettingsJsonWriterService jsonWriter,
            ISchedulerFactory schedulerFactory)
        {
            _logger = logger;
            _configuration = configuration;
            _companies = companies;
            _migrationRunnerFactory = migrationRunnerFactory;
            _protocolResolver = protocolResolver;
            _registryService = registryService;
            _jsonWriter = jsonWriter;
            _schedulerFactory = schedulerFactory;
        }

        public bool Exists(string companyName)
        {
            return _companies.CurrentValue.ContainsKey(companyName);
        }

        public bool Exists(SqlConnectionStringBuilder connectionString)
        {
            var connectionStrings = _companies.CurrentValue.Values.Select(z => z.ConnectionString);

            foreach (var storedConnectionString in connectionStrings)
            {
                var csb = new SqlConnectionStringBuilder(storedConnectionString);

                // Two strings count as the same database when DataSource and InitialCatalog match
                // exactly, with case-sensitive comparison, and all other settings are ignored. A
                // protocol prefix is part of DataSource, so "tcp:srv" does not match "srv".
                if (csb.DataSource == connectionString.DataSource
                    && csb.InitialCatalog == connectionString.InitialCatalog)
                {
                    return true;
                }
            }

            return false;
        }

        public async Task SaveConnectionStringAsync(string companyName, SqlConnectionStringBuilder connectionString, CancellationToken cancellationToken = default)
        {
            // A protocol is added only when the string has none and the resolver returns something
            // other than TCP. For example, protocol "np" turns DataSource "srv\inst" into
            // "np:srv\inst". The caller's builder is changed in place.
            if (!_protocolResolver.HasExplicitProtocol(connectionString.ConnectionString))
            {
                var protocol = await _protocolResolver.GetProtocolAsync(connectionString.ConnectionString, cancellationToken).ConfigureAwait(false);

                if (!string.IsNullOrWhiteSpace(protocol) && !protocol.Equals("tcp", StringComparison.OrdinalIgnoreCase))
                {
                    connectionString.DataSource = $"{protocol}:{connectionString.DataSource}";
                }
            }

            // fallbackToJson is true here, so the string still goes to appsettings JSON when the
            // registry write fails or the system is not Windows.
            await SaveConnectionStringToRegistry(companyName, connectionString.ToString(), true, cancellationToken).ConfigureAwait(false);

            //Reload after save!
            ((IConfigurationRoot)_configuration).Reload();
            // Setting the status back to NotReady makes the next InitializeAsync run migrations
            // against the newly saved database.
            _statuses[companyName] = new InitializationStatus(StatusCode.NotReady);
        }

        public async Task SaveConnectionStringToRegistry(string companyName, string connectionString, bool fallbackToJson = false, CancellationToken cancellationToken = default)
        {
            // On Windows a successful registry write returns at once, while a failed one is logged
            // and then falls back to JSON only if requested. Outside Windows nothing is written
            // unless fallbackToJson is true.
            if (OperatingSystem.IsWindows())
            {
                try
                {
                    var keyPath = $"SOFTWARE\\MiveNia.Exporter\\{companyName}";
                    _registryService.SetValue(keyPath, "ConnectionString", connectionString);
                    return;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, $"Failed to write connection string to the registry");
                }
            }

            if (fallbackToJson)
            {
                await _jsonWriter.SaveConnectionStringAsync(companyName, connectionString, cancellationToken).ConfigureAwait(false);
            }
        }

        public InitializationStatus GetStatus(string companyName)
        {
            // The default NotReady status is returned without being stored.
            if (!_statuses.TryGetValue(companyName, out var status))
            {
                return new InitializationStatus(StatusCode.NotReady);
            }

            return status;
        }

        public async Task<string> ResetAsync(string companyName, bool deleteData = false, CancellationToken cancellationToken = default)
        {
            // The connection string is read before the company is removed from configuration,
            // because the rollback below still needs it after the removal.
            var connectionString = _companies.CurrentValue[companyName].ConnectionString;

            // Jobs are deleted and interrupted first, and this call returns only when none of them
            // is still executing.
            await StopJobs(companyName, true, cancellationToken).ConfigureAwait(false);

            //Remove from in-memory config
            ((IConfigurationRoot)_configuration)
                .Providers
                .OfType<ISqlConfigurationProvider>()
                .Where(z => z.Tag == "core")
                .ToList()
                .ForEach(z => z.Companies = new CompanyOptionsDictionary(z.Companies.Where(c => c.Key != companyName)));

            //Reload after save!
            ((IConfigurationRoot)_configuration).Reload();

            // This stays null on success. Otherwise it holds the message of a failed rollback,
            // which is returned rather than thrown so that the registry and JSON cleanup below
            // still run.
            string deleteDataError = null;

            //Force a rollback with a zero-number migration
            if (deleteData)
            {
                try
                {
                    var migrationRunner = _migrationRunnerFactory.CreateRunner(connectionString);

                    // Rolling back to version 0 runs the down step of every applied migration,
                    // which removes the company's migrated schema.
                    migrationRunner.RollbackToVersion(0);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message);
                    deleteDataError = ex.Message;
                }
            }

            if (OperatingSystem.IsWindows())
            {
                //Remove from the registry
                try
                {
                    var keyPath = $"SOFTWARE\\MiveNia.Exporter\\{companyName}";
                    // A registry failure is only logged, so the JSON removal below still runs.
                    _registryService.DeleteSubKey(keyPath);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, $"Failed to remove connection string from the registry");
                }
            }

            //Remove from appsettings.json
            await _jsonWriter.RemoveCompanyAsync(companyName, cancellationToken).ConfigureAwait(false);
            
            //Reload after save!
            ((IConfigurationRoot)_configuration).Reload();

            return deleteDataError;
        }

        private async Task StopJobs(string companyName, bool interruptJobs = false, CancellationToken cancellationToken = default)
        {
            // Only the first scheduler from the factory is searched.
            var scheduler = await _schedulerFactory.GetFirstSchedulerAsync(cancellationToken).ConfigureAwait(false);

            // Jobs are grouped by company name; a null name matches the group whose name is the
            // empty string.
            var matcher = GroupMatcher<JobKey>.GroupEquals(companyName ?? "");
            var jobs = await scheduler.GetJobKeys(matcher, cancellationToken).ConfigureAwait(false);

            foreach (var jobKey in jobs)
            {
                // Deleting a job removes it and its triggers, but an instance already running
                // keeps going; that is why it is interrupted next when asked.
                await scheduler.DeleteJob(jobKey, cancellationToken).ConfigureAwait(false);

                //"Interrupts jobs"
                if (interruptJobs)
                {
                    await scheduler.Interrupt(jobKey, cancellationToken).ConfigureAwait(false);

                    //"...we need to wait until they stop running
                    var executingJobs = await scheduler.GetCurrentlyExecutingJobs(cancellationToken).ConfigureAwait(false);
                    // The loop keeps polling once a second until this job is no longer among the
                    // executing ones; only cancellation ends the wait early.
                    while (executingJobs.Any(z => z.JobDetail.Key.Equals(jobKey)))
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken).ConfigureAwait(false);

                        //Continue checking each second
                        executingJobs = await scheduler.GetCurrentlyExecutingJobs(cancellationToken).ConfigureAwait(false);
                    }
                }
            }
        }

        public async Task<InitializationStatus> InitializeAsync(string companyName, CancellationToken cancellationToken = default)
        {
            // The completed task does nothing, so the method runs synchronously up to its return.
            await Task.CompletedTask.ConfigureAwait(false);

            // An unconfigured company causes an exception rather than a returned status.
            if (!_companies.CurrentValue.ContainsKey(companyName))
            {
                throw new InvalidOperationException("Company connection string must exist before initialization.");
            }

            var status = GetStatus(companyName); //Get the current status
            // An Ok status is returned at once, so migrations run once per company until something
            // resets the status.
            if (status.StatusCode == StatusCode.Ok)
            {
                return status;
            }

            var options = _companies.CurrentValue[companyName];

            // Any status other than NotReady or MigrationError skips migration and is marked Ok
            // below.
            if (status.StatusCode == StatusCode.NotReady || status.StatusCode == StatusCode.MigrationError)
            {
                try
                {
                    // A MissingMigrationsException is ignored and treated as success, so
                    // initialization continues to Ok. Any other failure is logged, stored as
                    // MigrationError and returned rather than thrown.
                    var migrationRunner = _migrationRunnerFactory.CreateRunner(options.ConnectionString);
                    migrationRunner.MigrateUp();

                    status = _statuses[companyName] = new InitializationStatus(StatusCode.NotReady);
                }
                catch (MissingMigrationsException)
                {
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, $"There was an error initializing {companyName}.");

                    return _statuses[companyName] = new InitializationStatus(StatusCode.MigrationError, ex.Message, ex);
                }

                ((IConfigurationRoot)_configuration).Providers
                    .OfType<ISqlConfigurationProvider>()
                    .Where(z => z.Tag == "core")
                    .ToList()
                    .ForEach(z => z.Companies = _companies.CurrentValue);

                ((IConfigurationRoot)_configuration).Reload();
            }

            // Ok is stored only after the "core" SQL providers receive the current company set and
            // configuration reloads, unless the migration block was skipped.
            return status = _statuses[companyName] = new InitializationStatus(StatusCode.Ok);
        }
    }
}
