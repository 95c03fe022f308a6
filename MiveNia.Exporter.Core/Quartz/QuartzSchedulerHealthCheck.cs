/*
 * Reports the first Quartz scheduler's state plus one result per trigger, stored in the data
 * dictionary under the trigger key. A trigger in Error state is unhealthy, a simple or cron
 * trigger more than five minutes past its expected fire time is degraded, and other triggers are
 * healthy; the overall status is the worst of these.
 */
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.Logging;
using Quartz;
using Quartz.Impl.Matchers;
using MiveNia.Exporter.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.Quartz
{
    public class QuartzSchedulerHealthCheck : IHealthCheck
    {
        private readonly ISchedulerFactory _schedulerFactory;
        private readonly ILogger<QuartzSchedulerHealthCheck> _logger;
        private readonly IDateTimeOffsetProvider _dateTimeProvider;
        /// <summary>
        /// Lateness tolerance in minutes, used for both simple and cron triggers.
        /// </summary>
        private readonly int _thresholdMinutes = 5;

        public QuartzSchedulerHealthCheck(ILogger<QuartzSchedulerHealthCheck> logger, ISchedulerFactory schedulerFactory, IDateTimeOffsetProvider dateTimeProvider)
        {
            _schedulerFactory = schedulerFactory;
            _logger = logger;
            _dateTimeProvider = dateTimeProvider;
        }

        public async Task<HealthCheckResult> CheckHealthAsync(HealthCheckContext context, CancellationToken cancellationToken = default)
        {
            var schedulers = await _schedulerFactory.GetAllSchedulers(cancellationToken).ConfigureAwait(false);
            var scheduler = schedulers.FirstOrDefault();
            // A missing scheduler and a stopped one both fail here, before any trigger is checked.
            if (scheduler?.IsStarted != true)
                return HealthCheckResult.Unhealthy("Scheduler is not started");

            var triggerKeys = await scheduler.GetTriggerKeys(GroupMatcher<TriggerKey>.AnyGroup(), cancellationToken).ConfigureAwait(false);
            var dict = new Dictionary<string, object>();
            foreach (var triggerKey in triggerKeys)
            {
                var trigger = await scheduler.GetTrigger(triggerKey, cancellationToken).ConfigureAwait(false);

                var triggerState = await scheduler.GetTriggerState(trigger.Key, cancellationToken).ConfigureAwait(false);
                if (triggerState == TriggerState.Error)
                    dict.Add(trigger.Key.ToString(), HealthCheckResult.Unhealthy("Trigger state: Error"));
                else if (trigger.EndTimeUtc is not null && trigger.EndTimeUtc <= _dateTimeProvider.UtcNow) // trigger has ended
                    dict.Add(triggerKey.ToString(), HealthCheckResult.Healthy("Trigger has ended"));
                else if (trigger.StartTimeUtc > _dateTimeProvider.UtcNow)
                    dict.Add(triggerKey.ToString(), HealthCheckResult.Healthy("Waiting to start"));
                else if (trigger is ISimpleTrigger simpleTrigger)
                {
                    // Expected fire time is the last fire, or the start time if it never fired,
                    // plus the repeat interval; e.g. last fire 10:00, 1-minute interval and now
                    // 10:07 give 6 minutes late, over 5, so it is degraded.
                    var previousFireTimeUtc = trigger.GetPreviousFireTimeUtc() ?? trigger.StartTimeUtc;
                    var triggerNextFireTimeUtc = previousFireTimeUtc + simpleTrigger.RepeatInterval;
                    var difference = (_dateTimeProvider.UtcNow - triggerNextFireTimeUtc);
                    if (difference > TimeSpan.FromMinutes(_thresholdMinutes))
                        dict.Add(triggerKey.ToString(), HealthCheckResult.Degraded("Trigger is late"));
                }
                else if (trigger is ICronTrigger cronTrigger)
                {
                    var expression = new CronExpression(cronTrigger.CronExpressionString);
                    var previousFireTimeUtc = cronTrigger.GetPreviousFireTimeUtc() ?? trigger.StartTimeUtc;
                    
                    // The expected time is the next cron time after the last fire or start,
                    // computed from the expression string, not from the trigger's own next fire
                    // time.
                    var triggerNextFireTimeUtc = expression.GetNextValidTimeAfter(previousFireTimeUtc);
                    // If the expression has no later time, the difference is null, the comparison
                    // is false and the trigger counts as healthy.
                    var difference = (_dateTimeProvider.UtcNow - triggerNextFireTimeUtc)?.TotalMinutes;
                    if (difference > TimeSpan.FromMinutes(_thresholdMinutes).TotalMinutes)
                        dict.Add(triggerKey.ToString(), HealthCheckResult.Degraded("Trigger is late"));
                }
                // TryAdd keeps any result added above and marks only triggers with no finding as
                // healthy.
                dict.TryAdd(triggerKey.ToString(), HealthCheckResult.Healthy());
            }

            // Values are stored as object, so each is cast back to read its status; unhealthy
            // outranks degraded.
            if (dict.Values.Any(z => ((HealthCheckResult)z).Status == HealthStatus.Unhealthy))
                return HealthCheckResult.Unhealthy(data: dict);
            else if (dict.Values.Any(z => ((HealthCheckResult)z).Status == HealthStatus.Degraded))
                return HealthCheckResult.Degraded(data: dict);

            return HealthCheckResult.Healthy(data: dict);
        }
    }
}
