/*
 * Quartz job factory that initializes the company context inside each job's dependency injection
 * scope, taking the company from the job's group name.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Quartz;
using Quartz.Simpl;
using Quartz.Spi;
using MiveNia.Exporter.Core.Company;
using System;

namespace MiveNia.Exporter.Core.Quartz
{
    public class CompanyScopedJobFactory : MicrosoftDependencyInjectionJobFactory
    {
        public CompanyScopedJobFactory(IServiceProvider serviceProvider, IOptions<QuartzOptions> options) : base(serviceProvider, options)
        {
        }

        protected override void ConfigureScope(IServiceScope scope, TriggerFiredBundle bundle, IScheduler scheduler)
        {
            // The company is the group text before the first colon, e.g. group "alpha:sync" gives
            // "alpha"; a group without a colon is used whole.
            var companyName = bundle.JobDetail.Key.Group.Split(':')[0];
            // Quartz's default group carries no company, so the scope's company context is left
            // uninitialized.
            if (companyName == "DEFAULT")
                return;

            var companyContext = scope.ServiceProvider.GetRequiredService<ICompanyContextInitializer>();
            companyContext.Initialize(companyName);
        }
    }
}
