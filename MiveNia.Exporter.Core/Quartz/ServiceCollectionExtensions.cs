/*
 * Registers Quartz with the company-scoped job factory and the scheduler health check, and
 * separately the hosted service that starts and stops the scheduler.
 */
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using System;

namespace MiveNia.Exporter.Core.Quartz
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection ConfigureQuartz(this IServiceCollection services, Action<IServiceCollectionQuartzConfigurator, IServiceCollection>? scheduleJobs = default!)
        {
            services.AddQuartz(quartz =>
            {
                quartz.UseJobFactory<CompanyScopedJobFactory>();

                // When shutdown waits for jobs, running jobs are also interrupted.
                quartz.SetProperty("quartz.scheduler.interruptJobsOnShutdownWithWait", "true");

                scheduleJobs?.Invoke(quartz, services);
            });

            services.AddHealthChecks()
                .AddCheck<QuartzSchedulerHealthCheck>("Scheduler");

            return services;
        }

        public static IServiceCollection AddQuartzHostedService(this IServiceCollection services, Action<QuartzHostedServiceOptions> configure = default)
        {
            // Without a callback, the hosted service sees default options: no start delay and no
            // wait on shutdown.
            if (configure != default)
                services.Configure(configure);

            return services.AddHostedService<QuartzHostedService>();
        }
    }
}
