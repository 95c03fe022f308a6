/*
 * Runs the per-company setup of one integration as a staged state machine, whose progress is kept
 * in _statuses. InitializeAsync first checks the licence and schedules the licence refresh job. It
 * then runs this integration's migrations and points its SQL configuration sources at the
 * companies. Next it authenticates through the subclass, and finally lets the subclass schedule
 * its Quartz jobs. A failing stage records its code and returns, and the next call resumes at that
 * stage. The refresh, revoke and reset methods move a company back to an earlier status and delete
 * its jobs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentMigrator.Runner.Exceptions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Quartz;
using Quartz.Impl.Matchers;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.Configuration.Sql;
using MiveNia.Exporter.Core.FluentMigrator;
using MiveNia.Exporter.Core.Licensing;
using MiveNia.Exporter.Core.Quartz;

namespace MiveNia.Exporter.Core.Integrations
{
    public abstract class IntegrationInitializer : IIntegrationInitializer, IInitializer
    {
        private readonly IMigrationRunnerFactory _migrationRunnerFactory;
        private readonly ILogger<IntegrationInitializer> _logger;
        private readonly IOptionsMonitor<CompanyOptionsDictionary> _companies;
        private readonly IConfiguration _configuration;
        protected readonly ISchedulerFactory _schedulerFactory;
        private readonly ILicenseManager _licenseManager;

        /// <summary>
        /// Maps company name to current status, and a company with no entry is reported as
        /// NotReady. Each stage replaces the entry with a new InitializationStatus, and subclasses
        /// can also read or set it.
        /// </summary>
        protected readonly ConcurrentDictionary<string, InitializationStatus> _statuses = new ConcurrentDictionary<string, InitializationStatus>();

        public abstract string Id { get; }
        public abstract string DisplayName { get; }

        protected IntegrationInitializer(ILogger<IntegrationInitializer> logger, IOptionsMonitor<CompanyOptionsDictionary> companies, IMigrationRunnerFactory migrationRunnerFactory, IConfiguration configuration, ISchedulerFactory schedulerFactory, ILicenseManager licenseManager)
        {
            this._migrationRunnerFactory = migrationRunnerFactory;
            this._logger = logger;
            this._companies = companies;
            this._configuration = configuration;
            this._schedulerFactory = schedulerFactory;
            this._licenseManager = licenseManager;
        }

        /// <summary>
        /// Gets the status of this integration for a company
        /// </summary>
        public virtual InitializationStatus GetStatus(string companyName)
        {
            // An unknown company gets a fresh NotReady value that is not stored, so asking for a
            // status never adds an entry.
            if (!this._statuses.TryGetValue(companyName, out var status))
            {
                return new InitializationStatus(StatusCode.NotReady);
            }

            return status;
        }

        /// <summary>
        /// Refreshes an existing integrations authentication (if it has one)
        /// </summary>
        public virtual async Task RefreshAuthenticationAsync(string companyName, CancellationToken cancellationToken = default)
        {
            var statusCode = this.GetStatus(companyName).StatusCode;
            // If authentication was already lost, a full InitializeAsync is used instead. For
            // these codes it skips the licence and migration stages, resumes at authentication,
            // and then schedules jobs again.
            if (statusCode is StatusCode.NotAuthenticated or StatusCode.Unauthorized)
            {
                await this.InitializeAsync(companyName, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                // Any other status, Ok included, only re-runs the subclass refresh. On failure the
                // company drops to NotAuthenticated and its jobs, other than the licence refresh
                // job, are deleted. A later call to this method then takes the branch above.
                var result = await this.RefreshAuthenticationImplAsync(companyName, cancellationToken).ConfigureAwait(false);
                if (!result.Succeeded)
                {
                    await this.RevokeAuthenticationAsync(companyName, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        protected abstract Task ScheduleJobsAsync(IScheduler scheduler, string companyName, CancellationToken cancellationToken = default);
        protected abstract Task<OperationResult<StatusCode>> RefreshAuthenticationImplAsync(string companyName, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets this integrations health check data
        /// </summary>
        public abstract Task<Dictionary<string, object>> GetHealthCheckData(string companyName);

        /// <summary>
        /// Refreshes the license of this integration
        /// </summary>
        public virtual async Task RefreshLicenseAsync(string companyName, CancellationToken cancellationToken = default)
        {
            // The status is read before the licence manager refreshes, so the branch reflects the
            // state the company was in when the call started.
            var statusCode = this.GetStatus(companyName).StatusCode;
            this._licenseManager.Refresh(companyName);
            // An Unlicensed company gets a full InitializeAsync, which starts again at the licence
            // stage. Any other company is only re-checked. If it has lost its licence, it is set
            // to Unlicensed and loses its jobs, except the licence refresh job, which stays
            // scheduled.
            if (statusCode == StatusCode.Unlicensed)
            {
                await this.InitializeAsync(companyName, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                var isLicensed = await this._licenseManager.IsLicensedAsync(companyName, this.Id, cancellationToken).ConfigureAwait(false);
                if (!isLicensed)
                {
                    await this.RevokeLicenseAsync(companyName, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Resets this integration
        /// </summary>
        public async Task ResetAsync(string companyName, bool deleteData = false, CancellationToken cancellationToken = default)
        {
            // Setting NotReady first means the next InitializeAsync runs every stage, starting
            // from the licence check.
            this._statuses[companyName] = new InitializationStatus(StatusCode.NotReady);

            // Unlike revocation, reset interrupts running jobs and waits for them to stop. It also
            // deletes the licence refresh job, so nothing stays scheduled for this company and
            // integration.
            await this.StopJobs(companyName, true, true, cancellationToken).ConfigureAwait(false);

            ((IConfigurationRoot)this._configuration).Providers
                .OfType<ISqlConfigurationProvider>()
                .Where(z => z.Tag == this.Id)
                .ToList()
                .ForEach(z =>
                {
                    // Removes the company from this integration's SQL configuration sources, on a
                    // copy, since the dictionary may be the one the company options hand out. The
                    // Reload below then drops its settings from IConfiguration.
                    z.Companies = new CompanyOptionsDictionary(z.Companies.Where(c => c.Key != companyName));
                });

            ((IConfigurationRoot)this._configuration).Reload();

            // Rolling back to version 0 runs the down migrations of the runner created for this
            // integration's id against the company's database. Data is kept unless deleteData is
            // passed as true.
            if (deleteData)
            {
                try
                {
                    var connectionString = this._companies.CurrentValue[companyName].ConnectionString;
                    var runner = this._migrationRunnerFactory.CreateRunner(connectionString, this.Id);
                    runner.RollbackToVersion(0);
                }
                catch (Exception e)
                {
                    // Any failure during the rollback is logged and not rethrown, so ResetAsync
                    // still completes after the jobs and configuration have been cleared.
                    this._logger.LogError(e, e.Message);
                }
            }
        }

        /// <summary>
        /// Revokes the license of this integration
        /// </summary>
        public async Task RevokeLicenseAsync(string companyName, CancellationToken cancellationToken = default)
        {
            // Licence revocation keeps the licence refresh job and does not interrupt running
            // jobs. It only deletes the other jobs in the company's group.
            this._statuses[companyName] = new InitializationStatus(StatusCode.Unlicensed);

            await this.StopJobs(companyName, false, false, cancellationToken: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Revokes the authentication of this integration (if it has one)
        /// </summary>
        public virtual async Task RevokeAuthenticationAsync(string companyName, CancellationToken cancellationToken = default)
        {
            // Job handling matches licence revocation, and only the recorded status differs.
            // InitializeAsync and RefreshAuthenticationAsync treat NotAuthenticated as a point to
            // resume at the authentication stage.
            this._statuses[companyName] = new InitializationStatus(StatusCode.NotAuthenticated);

            await this.StopJobs(companyName, false, false, cancellationToken: cancellationToken).ConfigureAwait(false);
        }

        private async Task StopJobs(string companyName, bool interruptJobs = false, bool includeLicJob = false, CancellationToken cancellationToken = default)
        {
            var scheduler = await this._schedulerFactory.GetFirstSchedulerAsync(cancellationToken).ConfigureAwait(false);
            // Job groups are matched exactly as "company:integrationId", the same form
            // InitializeAsync uses for the licence job group.
            var matcher = GroupMatcher<JobKey>.GroupEquals($"{companyName}:{this.Id}");
            var jobKeys = await scheduler.GetJobKeys(matcher, cancellationToken).ConfigureAwait(false);
            foreach (var jobKey in jobKeys)
            {
                // The licence refresh job is recognised by its name "LicenseRefreshJob" and is
                // skipped unless includeLicJob is set. Only ResetAsync sets includeLicJob.
                if (includeLicJob || jobKey.Name != "LicenseRefreshJob")
                {
                    await scheduler.DeleteJob(jobKey, cancellationToken).ConfigureAwait(false);
                    // The job is deleted before it is interrupted, so its triggers are gone while
                    // the loop waits for the running instance to stop. The wait has no time limit
                    // and ends only when the job leaves the executing list or the token is
                    // cancelled.
                    if (interruptJobs)
                    {
                        await scheduler.Interrupt(jobKey, cancellationToken).ConfigureAwait(false);

                        var jobs = await scheduler.GetCurrentlyExecutingJobs(cancellationToken).ConfigureAwait(false);
                        // Polls every second until this job is no longer among the executing ones.
                        // Cancellation ends the wait through Task.Delay.
                        while (jobs.Any(z => z.JobDetail.Key.Equals(jobKey)))
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken).ConfigureAwait(false);

                            jobs = await scheduler.GetCurrentlyExecutingJobs(cancellationToken).ConfigureAwait(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initializes this integration for the given company
        /// </summary>
        public virtual async Task<InitializationStatus> InitializeAsync(string companyName, CancellationToken cancellationToken = default)
        {
            var status = this.GetStatus(companyName);
            // A company that is already Ok is returned as is, so repeated calls redo no stage and
            // reschedule nothing.
            if (status.StatusCode == StatusCode.Ok)
            {
                return status;
            }

            var companyOptions = this._companies.CurrentValue[companyName];


            // Each block below runs when the status is NotReady or that stage's own failure code,
            // and sets NotReady on success so the next block runs too. For example, a company left
            // at SchedulerError skips licence, migrations and authentication and only reschedules
            // jobs. A company at MigrationError resumes at migrations.
            if (status.StatusCode is StatusCode.NotReady or StatusCode.Unlicensed)
            {
                try
                {
                    var isLicensed = await this._licenseManager.IsLicensedAsync(companyName, this.Id, cancellationToken).ConfigureAwait(false);

                    var scheduler = await this._schedulerFactory.GetFirstSchedulerAsync(cancellationToken).ConfigureAwait(false);
                    // The licence refresh job is scheduled before the licence result is acted on,
                    // so an unlicensed company still has it. Its group uses the same
                    // "company:integrationId" form that StopJobs matches. In Quartz cron syntax,
                    // this expression fires at midnight on the first day of each month.
                    await scheduler.ScheduleLicenseRefreshJob($"{companyName}:{this.Id}", "0 0 0 1 1/1 ? *", cancellationToken).ConfigureAwait(false);

                    if (!isLicensed)
                    {
                        return this._statuses[companyName] = new InitializationStatus(StatusCode.Unlicensed);
                    }

                    status = this._statuses[companyName] = new InitializationStatus(StatusCode.NotReady);
                }
                catch (Exception e)
                {
                    this._logger.LogError(e, $"There was an error initializing {companyName}.");
                    // Any exception in the licence check or in scheduling the refresh job is
                    // recorded as Unlicensed with its message. The next call therefore retries
                    // this stage.
                    return this._statuses[companyName] = new InitializationStatus(StatusCode.Unlicensed, e.Message, e);
                }
            }

            if (status.StatusCode is StatusCode.NotReady or StatusCode.MigrationError)
            {
                try
                {
                    this._migrationRunnerFactory.CreateRunner(companyOptions.ConnectionString, this.Id).MigrateUp();
                    status = this._statuses[companyName] = new InitializationStatus(StatusCode.NotReady);
                }
                catch (MissingMigrationsException)
                {
                    // A MissingMigrationsException is treated as success, so the company moves on
                    // to the configuration step.
                    status = this._statuses[companyName] = new InitializationStatus(StatusCode.NotReady);
                }
                catch (Exception e)
                {
                    this._logger.LogError(e, $"There was an error initializing {companyName}.");
                    // Other migration errors return MigrationError before the configuration step
                    // below, so that step waits until the migrations succeed.
                    return this._statuses[companyName] = new InitializationStatus(StatusCode.MigrationError, e.Message, e);
                }

                ((IConfigurationRoot)this._configuration).Providers
                    .OfType<ISqlConfigurationProvider>()
                    .Where(z => z.Tag == this.Id)
                    .ToList()
                    .ForEach(z =>
                    {
                        // This reverses the removal in ResetAsync: the integration's SQL
                        // configuration sources get the full current company dictionary. The
                        // Reload that follows makes their settings visible through IConfiguration
                        // before the authentication and scheduling stages run.
                        z.Companies = this._companies.CurrentValue;
                    });

                ((IConfigurationRoot)this._configuration).Reload();
            }

            if (status.StatusCode is StatusCode.NotReady or StatusCode.NotAuthenticated or StatusCode.Unauthorized)
            {
                // This runs on the normal first pass as well as when a company resumes after
                // authentication was never set up or was lost.
                var result = await this.RefreshAuthenticationImplAsync(companyName, cancellationToken).ConfigureAwait(false);

                if (!result.Succeeded)
                {
                    if (result.Ex != null)
                    {
                        this._logger.LogError(result.Ex, $"There was an error initializing {companyName}.");
                    }

                    // The subclass chooses the failure code, because result.Result is stored as
                    // the status. Returning NotAuthenticated or Unauthorized makes the next call
                    // start here again, while other codes resume at whichever stage accepts them.
                    return this._statuses[companyName] = new InitializationStatus(result.Result, result.Message, result.Ex);
                }

                status = this._statuses[companyName] = new InitializationStatus(StatusCode.NotReady);
            }

            if (status.StatusCode is StatusCode.NotReady or StatusCode.SchedulerError)
            {
                try
                {
                    // Jobs are scheduled on the first scheduler the factory returns, which is the
                    // same scheduler StopJobs deletes jobs from.
                    var scheduler = await this._schedulerFactory.GetFirstSchedulerAsync(cancellationToken).ConfigureAwait(false);
                    await this.ScheduleJobsAsync(scheduler, companyName, cancellationToken).ConfigureAwait(false);

                    status = this._statuses[companyName] = new InitializationStatus(StatusCode.NotReady);
                }
                catch (Exception e)
                {
                    this._logger.LogError(e, $"There was an error initializing {companyName}.");
                    return this._statuses[companyName] = new InitializationStatus(StatusCode.SchedulerError, e.Message, e);
                }
            }

            // Reaching here with NotReady means every stage that ran succeeded, so Ok is stored.
            // Any other code is returned unchanged and is not stored again.
            if (status.StatusCode is StatusCode.NotReady)
            {
                status = this._statuses[companyName] = new InitializationStatus(StatusCode.Ok);
            }

            return status;
        }
    }
}
