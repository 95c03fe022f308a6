/*
 * Ties the Quartz scheduler's lifetime to the host: on start it gets the scheduler from the
 * factory and starts it, after a delay if one is set, and on stop it shuts down every scheduler
 * the factory knows. Both paths read QuartzHostedServiceOptions, which is defined below.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Quartz;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.Quartz
{
    public class QuartzHostedService : IHostedService
    {
        private readonly ISchedulerFactory _schedulerFactory;
        private readonly IOptions<QuartzHostedServiceOptions> _quartzHostedServiceOptions;
        private readonly ILogger<QuartzHostedService> _logger;

        public QuartzHostedService(ILogger<QuartzHostedService> logger, ISchedulerFactory schedulerFactory, IOptions<QuartzHostedServiceOptions> options)
        {
            _schedulerFactory = schedulerFactory;
            _quartzHostedServiceOptions = options;
            _logger = logger;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            try
            {
                var scheduler = await _schedulerFactory.GetScheduler(cancellationToken).ConfigureAwait(false);

                // With StartDelay set, the scheduler begins firing triggers only after that delay
                // has passed.
                if (_quartzHostedServiceOptions.Value.StartDelay.HasValue)
                {
                    await scheduler.StartDelayed(_quartzHostedServiceOptions.Value.StartDelay.Value, cancellationToken)
                        .ConfigureAwait(false);
                }
                else
                {
                    await scheduler.Start(cancellationToken).ConfigureAwait(false);
                }

            }
            catch (Exception ex)
            {
                // Startup errors are logged and swallowed, so the host keeps running without a
                // started scheduler, and the health check reports it as not started.
                _logger.LogError(ex, $"There was an error starting Quartz");
            }
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            var schedulers = await _schedulerFactory.GetAllSchedulers(cancellationToken).ConfigureAwait(false);
            foreach (var scheduler in schedulers)
            {
                // WaitForJobsToComplete decides whether shutdown blocks until running jobs finish.
                await scheduler.Shutdown(waitForJobsToComplete: _quartzHostedServiceOptions.Value.WaitForJobsToComplete, cancellationToken).ConfigureAwait(false);
            }
        }
    }

    public class QuartzHostedServiceOptions
    {
        public bool WaitForJobsToComplete { get; set; }

        /// <summary>
        /// Null starts the scheduler immediately.
        /// </summary>
        public TimeSpan? StartDelay { get; set; }
    }
}
