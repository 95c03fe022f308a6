/*
 * Schedules and runs a license refresh for each group. The scheduler extension takes an
 * integration id from the group name, stores it as JSON job data and attaches a cron trigger. When
 * the job fires, it creates an initializer for that integration and asks it to refresh the
 * injected company's license.
 */
using Microsoft.Extensions.Logging;
using Quartz;
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.Integrations;
using MiveNia.Exporter.Core.Quartz;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.Licensing
{
    /// <summary>
    /// Quartz blocks overlapping runs of one job key, and the key is per group, so different groups
    /// can still refresh at the same time.
    /// </summary>
    [DisallowConcurrentExecution]
    public class LicenseRefreshJob : BaseJob<LicenseRefreshJobArgs>
    {
        private readonly ICompanyContext _companyContext;
        private readonly IIntegrationInitializerFactory _initializerFactory;

        public LicenseRefreshJob(
            ILogger<LicenseRefreshJob> logger,
            ICompanyContext companyContext,
            IIntegrationInitializerFactory initializerFactory)
            : base(logger)
        {
            _companyContext = companyContext;
            _initializerFactory = initializerFactory;
        }

        public override async Task Execute(LicenseRefreshJobArgs args, CancellationToken cancellationToken = default)
        {
            await _initializerFactory.Create(args.IntegrationId)
                .RefreshLicenseAsync(_companyContext.CompanyName, cancellationToken)
                .ConfigureAwait(false);
        }
    }
    public class LicenseRefreshJobArgs
    {
        public string IntegrationId { get; set; }
    }
    public static class SchedulerExtensions
    {
        public static async Task ScheduleLicenseRefreshJob(this IScheduler scheduler, string group, string cronString, CancellationToken cancellationToken = default)
        {
            // The group must contain a colon, and the text after the first colon becomes the
            // integration id. So "x:y" gives "y", "x:y:z" gives "y", and a group with no colon
            // throws.
            var jobData = new LicenseRefreshJobArgs()
            {
                IntegrationId = group.Split(':')[1]
            };

            // The job and the trigger share one identity per group; scheduling the same group
            // again replaces the stored job and trigger.
            var job = JobBuilder.Create<LicenseRefreshJob>()
                .WithIdentity(nameof(LicenseRefreshJob), group)
                .UsingJobData("displayName", "License Refresh")
                .UsingJobData("args", JsonSerializer.Serialize(jobData))
                .StoreDurably(true)
                .Build();

            // StartNow only sets the earliest start, and the cron expression decides the actual
            // fire times.
            var trigger = TriggerBuilder.Create()
                .WithIdentity(nameof(LicenseRefreshJob), group)
                .WithCronSchedule(cronString)
                .StartNow()
                .Build();

            await scheduler.ScheduleJob(job, new[] { trigger }, true, cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
