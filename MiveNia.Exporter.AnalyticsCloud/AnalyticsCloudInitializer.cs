/*
 * Plugs Analytics Cloud into the shared integration lifecycle: the base initializer drives
 * per-company status, authentication checks and job scheduling, and this class fills in those
 * hooks. Authentication is checked by posting an empty event batch with the company's ingress
 * client and mapping the HTTP outcome to a status code. Scheduling registers four table sync jobs,
 * a workflow event sync job and a one-minute watchdog, all in a group named from the company and
 * the integration id. Health data combines the validation service's document type reports with
 * counts of missing transitions, keyed by document type.
 */
using MiveNia.Exporter.AnalyticsCloud.EventExport.Clients;
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Configuration;
using MiveNia.Exporter.AnalyticsCloud.Validation;
using MiveNia.Exporter.Core;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.FluentMigrator;
using MiveNia.Exporter.Core.Http;
using MiveNia.Exporter.Core.Integrations;
using MiveNia.Exporter.Core.Licensing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Quartz;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using StatusCode = MiveNia.Exporter.Core.StatusCode;
using MiveNia.Exporter.AnalyticsCloud.SystemSync.Quartz;
using MiveNia.Exporter.AnalyticsCloud.SystemSync.Tables;
using MiveNia.Exporter.AnalyticsCloud.Watchdog;

namespace MiveNia.Exporter.AnalyticsCloud
{
    public class AnalyticsCloudInitializer : IntegrationInitializer, IAnalyticsCloudInitializer
    {
        private readonly IOptionsMonitor<AnalyticsCloudOptionsDictionary> _optionsDictionary;
        private readonly IEventIngressClientFactory _ingressClientFactory;
        private readonly IValidationReportService _validationReportService;

        public AnalyticsCloudInitializer(
            ILogger<IntegrationInitializer> logger,
            IOptionsMonitor<CompanyOptionsDictionary> companies,
            IMigrationRunnerFactory migrationRunnerFactory,
            IConfiguration configuration,
            ISchedulerFactory schedulerFactory,
            IOptionsMonitor<AnalyticsCloudOptionsDictionary> optionsDictionary,
            ILicenseManager licenseManager,
            IEventIngressClientFactory ingressClientFactory,
            IValidationReportService validationReportService
        ) : base(
            logger,
            companies,
            migrationRunnerFactory,
            configuration,
            schedulerFactory,
            licenseManager
        )
        {
            _optionsDictionary = optionsDictionary;
            _ingressClientFactory = ingressClientFactory;
            _validationReportService = validationReportService;
        }

        /// <summary>
        /// Also used as the suffix of every Quartz group name built below, so changing it moves all
        /// of this integration's jobs into new groups.
        /// </summary>
        public override string Id => "analytics-cloud";

        public override string DisplayName => "Analytics Cloud";

        /// <summary>
        /// Returns a dictionary with a single "Doc Types" entry that maps each document type to its
        /// report fields plus an optional missing-transition count, or an empty dictionary when the
        /// company is not Ok.
        /// </summary>
        public async override Task<Dictionary<string, object>> GetHealthCheckData(string companyName)
        {
            var dict = new Dictionary<string, object>();
            // The reports read the tables and triggers the migrations install, so a company that
            // has not reached Ok (or has no reachable database) reports no data.
            if (GetStatus(companyName).StatusCode != StatusCode.Ok)
            {
                return dict;
            }

            var docTypeReports = await _validationReportService.GetDocumentTypeReports(companyName).ConfigureAwait(false);
            // When several report rows share a document type, only the first row of that group is
            // kept, and its properties become that type's field dictionary.
            var docTypes = docTypeReports
                .GroupBy(z => z.DocumentType)
                .ToDictionary(z => z.Key, z => ToDictionary(z.FirstOrDefault()));
            var missingTransitions = await _validationReportService.FindMissingTransitions(companyName).ConfigureAwait(false);
            var missingTransitionsByDocType = missingTransitions.GroupBy(z => z.DocumentType).ToDictionary(z => z.Key, z => z.Count());
            // For example, three missing transitions for one document type set that type's
            // TotalMissingTransitions to 3. Types with no missing transitions get no such key; a
            // type with no report row gets an entry holding only this key.
            foreach (var item in missingTransitionsByDocType)
            {
                // TryAdd leaves an existing report entry untouched, so the count is merged into it
                // rather than replacing the report fields.
                docTypes.TryAdd(item.Key, new Dictionary<string, object>());
                docTypes[item.Key]["TotalMissingTransitions"] = item.Value;
            }
            dict.Add("Doc Types", docTypes);
            return dict;
        }

        /// <summary>
        /// Turns any object into a string-keyed dictionary by a JSON round trip; with
        /// System.Text.Json the values come back as JsonElement instances, not as their original
        /// CLR types.
        /// </summary>
        private Dictionary<string, object> ToDictionary(object o)
        {
            var json = JsonSerializer.Serialize(o);
            return JsonSerializer.Deserialize<Dictionary<string, object>>(json);
        }

        /// <summary>
        /// Maps the ingress endpoint's answer to a status: 403 becomes Unauthorized, every other
        /// HTTP failure becomes NotAuthenticated, and success becomes Ok. Exceptions other than the
        /// two caught types, such as cancellation, propagate to the caller.
        /// </summary>
        protected override async Task<OperationResult<StatusCode>> RefreshAuthenticationImplAsync(string companyName, CancellationToken cancellationToken = default)
        {
            // Read from the monitor at call time, so a token saved after startup is used on the
            // next refresh.
            var options = _optionsDictionary.CurrentValue[companyName];

            // Whitespace-only values count as missing, and this returns before any client is
            // created or any request is sent.
            if (string.IsNullOrWhiteSpace(options.Token) || string.IsNullOrWhiteSpace(options.CompanyId))
            {
                return OperationResult.GetFailureResult(StatusCode.NotAuthenticated, "Token and Company Id are required.");
            }

            var ingressClient = _ingressClientFactory.Create(companyName);

            try
            {
                // Posting an empty batch acts as a credentials probe: it exercises the real
                // endpoint and its authentication without sending any events.
                await ingressClient.PostEvents(new List<EventExport.Clients.Models.Event<EventExport.Clients.Models.DocumentCreatedEventDetail>>(), cancellationToken).ConfigureAwait(false);
                
                return OperationResult.GetSuccessResult(StatusCode.Ok);
            }
            catch (HttpRequestException<AnalyticsCloud.Clients.Models.IngressResponse> ex)
            {
                // The typed exception carries the parsed response body, whose Detail text becomes
                // the failure message; only 403 maps to Unauthorized, while 401 and any other
                // status, such as 500, map to NotAuthenticated.
                if (ex.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    return OperationResult.GetFailureResult(StatusCode.NotAuthenticated, ex.Result.Detail);
                }
                else if (ex.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    return OperationResult.GetFailureResult(StatusCode.Unauthorized, ex.Result.Detail);
                }
                else
                {
                    return OperationResult.GetFailureResult(StatusCode.NotAuthenticated, ex.Result.Detail);
                }
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                // Failures with no parsed response body, such as an unreachable host, also report
                // NotAuthenticated, using the exception message.
                return OperationResult.GetFailureResult(StatusCode.NotAuthenticated, ex.Message);
            }
        }

        protected async override Task ScheduleJobsAsync(IScheduler scheduler, string companyName, CancellationToken cancellationToken = default)
        {
            // One SystemSyncIntervalSeconds value drives all five sync jobs; for example, 60 makes
            // each of them fire every 60 seconds, independently of the others.
            var options = _optionsDictionary.CurrentValue[companyName];

            await ScheduleSystemSyncJobs(scheduler, companyName, options.SystemSyncIntervalSeconds, cancellationToken).ConfigureAwait(false);

            // The group string matches the sync jobs' group, so company "North" gives
            // "North:analytics-cloud" and all of a company's jobs sit together; the watchdog runs
            // every minute regardless of the sync interval.
            await WatchdogJob.Schedule(scheduler, $"{companyName}:{Id}", builder =>
            {
                builder.WithIntervalInMinutes(1).RepeatForever();
            }, cancellationToken).ConfigureAwait(false);
        }

        private async Task ScheduleSystemSyncJobs(IScheduler scheduler, string companyName, int interval, CancellationToken cancellationToken)
        {
            // Each table job goes through the same generic helper, with the type argument choosing
            // the table, and each passes its own display string.
            await GpTableSystemSyncJob.Schedule<SalesDocumentsTable>(
                scheduler,
                $"{companyName}:{Id}",
                "Sales Document Sync",
                (builder) => builder
                    .WithIntervalInSeconds(interval)
                    .RepeatForever(),
                cancellationToken).ConfigureAwait(false);

            await GpTableSystemSyncJob.Schedule<CustomersTable>(
                scheduler,
                $"{companyName}:{Id}",
                "Customer Sync",
                (builder) => builder
                    .WithIntervalInSeconds(interval)
                    .RepeatForever(),
                cancellationToken).ConfigureAwait(false);

            await GpTableSystemSyncJob.Schedule<SalesRepsTable>(
                scheduler,
                $"{companyName}:{Id}",
                "Sales Rep Sync",
                (builder) => builder
                    .WithIntervalInSeconds(interval)
                    .RepeatForever(),
                cancellationToken).ConfigureAwait(false);

            await GpTableSystemSyncJob.Schedule<SettingsTable>(
                scheduler,
                $"{companyName}:{Id}",
                "Settings Sync",
                (builder) => builder
                    .WithIntervalInSeconds(interval)
                    .RepeatForever(),
                cancellationToken).ConfigureAwait(false);

            // Workflow events use their own job type but the same group and interval as the table
            // jobs.
            await WorkflowEventSystemSyncJob.Schedule(
                scheduler,
                $"{companyName}:{Id}",
                "Workflow Event Sync",
                (builder) => builder
                    .WithIntervalInSeconds(interval)
                    .RepeatForever(),
                cancellationToken).ConfigureAwait(false);
        }
    }
}
