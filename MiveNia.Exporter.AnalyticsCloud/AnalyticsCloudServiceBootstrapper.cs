/*
 * Registers the Analytics Cloud services with dependency injection: mapping profiles and
 * migrations from this assembly, per-company options bound from configuration, the initializer,
 * the validation service, the context and its factory, and then the event export, system sync and
 * watchdog modules through their own bootstrappers.
 */
using MiveNia.Exporter.AnalyticsCloud.EventExport;
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Configuration;
using MiveNia.Exporter.AnalyticsCloud.SystemSync;
using MiveNia.Exporter.AnalyticsCloud.UserSettings;
using MiveNia.Exporter.AnalyticsCloud.Validation;
using MiveNia.Exporter.AnalyticsCloud.Watchdog;
using MiveNia.Exporter.Core.FluentMigrator;
using MiveNia.Exporter.Core.Integrations;
using MiveNia.Exporter.Core.Licensing.Atlas;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Discovery;
using MiveNia.Licensing.Data;
using System.Reflection;

namespace MiveNia.Exporter.AnalyticsCloud
{
    public class AnalyticsCloudServiceBootstrapper : IServiceDiscoveryBootstrapper
    {
        private readonly IConfiguration _configuration;

        public AnalyticsCloudServiceBootstrapper(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public void ConfigureServices(IServiceCollection services)
        {
            services.AddAutoMapper(Assembly.GetExecutingAssembly());

            services.AddMigrations(Assembly.GetExecutingAssembly());

            // Binds the "AnalyticsCloudOptions" section into the per-company dictionary that the
            // context, the factory and the initializer read through their options monitors.
            services.Configure<AnalyticsCloudOptionsDictionary>(_configuration.GetSection("AnalyticsCloudOptions"));
            services.AddSingleton<IAnalyticsCloudInitializer, AnalyticsCloudInitializer>();
            // Resolves the same singleton as IAnalyticsCloudInitializer, so both interfaces share
            // one instance and its state.
            services.AddSingleton<IIntegrationInitializer>((ctx) => ctx.GetRequiredService<IAnalyticsCloudInitializer>());
            services.AddSingleton<IValidationReportService, ValidationReportService>();

            services.AddScoped<IAnalyticsCloudContext, AnalyticsCloudContext>();
            // Lets a scope inject AnalyticsCloudOptions directly; the value is the current
            // company's entry, resolved through the scoped context once per scope.
            services.AddScoped((ctx) => ctx.GetRequiredService<IAnalyticsCloudContext>().IntegrationOptions);
            services.AddSingleton<IAnalyticsCloudContextFactory, AnalyticsCloudContextFactory>();

            // Ties the licensing product value to the integration id string, which matches the
            // initializer's Id.
            services.AddSingleton(new SpSoftwareMap(SPSoftware.AnalyticsCloud, "analytics-cloud"));

            services.BootstrapFrom<EventExportServiceBootstrapper>();
            services.BootstrapFrom<SystemSyncServiceBootstrapper>();
            services.BootstrapFrom<WatchdogServiceBootstrapper>();
        }
    }
}
