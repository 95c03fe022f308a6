/*
 * Quartz job that reports exporter liveness to Analytics Cloud for one company. Each run first
 * asks every registered feature watchdog whether it is healthy and stops at the first failure.
 * Otherwise it sends a ping carrying the entry assembly version and the versions read from the
 * company context, and logs the reply. The static Schedule method registers the job and its
 * repeating trigger under a group chosen by the caller.
 */
using Microsoft.Extensions.Logging;
using Quartz;
using MiveNia.Exporter.AnalyticsCloud.Watchdog.Clients;
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.Quartz;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.AnalyticsCloud.Watchdog
{
    /// <summary>
    /// Quartz will not start a second run of this job while one is still running, so a slow ping
    /// cannot overlap the next trigger.
    /// </summary>
    [DisallowConcurrentExecution]
    public class WatchdogJob : BaseJob
    {
        private readonly ILogger<WatchdogJob> _logger;
        private readonly IExporterPingClient _exporterPingClient;
        private readonly IAnalyticsCloudContext _context;
        private readonly IEnumerable<IAnalyticsCloudFeatureWatchdog> _features;

        public WatchdogJob(
            ILogger<WatchdogJob> logger,
            IExporterPingClient exporterPingClient,
            IAnalyticsCloudContext context,
            IEnumerable<IAnalyticsCloudFeatureWatchdog> features
        ) : base(logger)
        {
            _logger = logger;
            _exporterPingClient = exporterPingClient;
            _context = context;
            _features = features;
        }

        public override async Task Execute(CancellationToken cancellationToken = default)
        {
            // With no registered features the loop does nothing and the ping is always sent; a
            // single unhealthy feature skips the whole ping for this run.
            foreach (var feature in _features)
            {
                if (!await feature.IsHealthy(cancellationToken).ConfigureAwait(false))
                {
                    _logger.LogDebug("Skipping ping...");
                    return;
                }
            }

            // Both context calls finish before the request is sent; an exception from either of
            // them, or from the ping, ends this run without logging a reply.
            var response = await _exporterPingClient.Ping(new ExporterPingRequest
            {
                Details = new Dictionary<string, object>
                {
                    ["exporter_version"] = Assembly.GetEntryAssembly().GetName().Version.ToString(),
                    ["gp_version"] = await _context.GetGpVersion(cancellationToken).ConfigureAwait(false),
                    ["sql_version"] = await _context.GetSqlServerVersion(cancellationToken).ConfigureAwait(false)
                }
            }, cancellationToken).ConfigureAwait(false);

            _logger.LogDebug(JsonSerializer.Serialize(response));
        }

        public static Task Schedule(
            IScheduler scheduler,
            string group,
            Action<SimpleScheduleBuilder> scheduleConfig,
            CancellationToken cancellationToken = default)
        {
            // Job and trigger both use the identity "WatchdogJob" within the group, so there is
            // one watchdog per group; StoreDurably keeps the job stored even when it has no
            // trigger.
            return scheduler.ScheduleJob(
                JobBuilder.Create<WatchdogJob>()
                    .WithIdentity("WatchdogJob", group)
                    .UsingJobData(JobDataMapKeys.DisplayName, "Watchdog")
                    .StoreDurably(true)
                    .Build(),
                TriggerBuilder.Create()
                    .WithIdentity("WatchdogJob", group)
                    .WithSimpleSchedule(scheduleConfig)
                    .StartNow()
                    .Build(),
                cancellationToken
            );
        }
    }
}
