/*
 * Registers the core services in the dependency injection container: options bound from the
 * Companies and DbUpdateSettings configuration sections, gRPC with a company interceptor,
 * Dapper-based data access, a per-scope company context, licensing, blob storage, health checks
 * and Quartz jobs. Quartz gets one run-once initialization trigger per configured company at
 * startup. The auto-update pieces, a repeating AutoUpdateJob and the updater services, are added
 * only when the one enableAutoUpdate flag is true, so the job and those services are registered
 * together or not at all.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Discovery;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Options;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.SignatureVerifiers;
using Quartz;
using MiveNia.Exporter.Core.AutoUpdate;
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.Configuration.Json;
using MiveNia.Exporter.Core.Configuration.Registry;
using MiveNia.Exporter.Core.FluentMigrator;
using MiveNia.Exporter.Core.Grpc;
using MiveNia.Exporter.Core.Http;
using MiveNia.Exporter.Core.Integrations;
using MiveNia.Exporter.Core.Licensing;
using MiveNia.Exporter.Core.Licensing.Atlas;
using MiveNia.Exporter.Core.OAuth;
using MiveNia.Exporter.Core.Quartz;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Storage;
using MiveNia.Exporter.Core.Utilities;
using System.Reflection;

namespace MiveNia.Exporter.Core;

public class CoreServiceBootstrapper : IServiceDiscoveryBootstrapper
{
    private readonly IConfiguration _configuration;
    private readonly IWebHostEnvironment _env;

    public CoreServiceBootstrapper(IConfiguration configuration, IWebHostEnvironment env)
    {
        _configuration = configuration;
        _env = env;
    }

    public void ConfigureServices(IServiceCollection services)
    {
        // Development always disables updates; outside it a missing AllowUpdates key reads as
        // false, so updates stay off unless it is set to true.
        bool enableAutoUpdate = !_env.IsDevelopment() && _configuration.GetValue<bool>("AllowUpdates");

        services.AddAutoMapper(Assembly.GetExecutingAssembly());
        services.AddMigrations(Assembly.GetExecutingAssembly());
        services.Configure<CompanyOptionsDictionary>(_configuration.GetSection("Companies"));
        services.Configure<DbUpdateSettings>(_configuration.GetSection("DbUpdateSettings"));

        services.AddGrpc(options =>
        {
            options.Interceptors.Add<CompanyInterceptor>();
        });

        services.AddSingleton<IRepositoryFactory, DapperRepositoryFactory>();
        // Open generic registration: each resolution of IRepository<T> builds a new
        // DapperRepository<T> for that T.
        services.AddTransient(typeof(IRepository<>), typeof(DapperRepository<>));
        // The two interface registrations below resolve this one scoped instance, so state set
        // through ICompanyContextInitializer in a scope is what ICompanyContext reads in that
        // scope; mapping each interface straight to CompanyContext would give separate instances.
        services.AddScoped<CompanyContext>();
        services.AddScoped<ICompanyContext>(ctx => ctx.GetRequiredService<CompanyContext>());
        services.AddScoped<ICompanyContextInitializer>(ctx => ctx.GetRequiredService<CompanyContext>());
        services.AddSingleton<ICompanyContextFactory, CompanyContextFactory>();

        services.AddSingleton<IDateTimeOffsetProvider, DateTimeOffsetProvider>();
        services.AddSingleton<IEmbeddedResourceReader, EmbeddedResourceReader>();

        services.AddSingleton<IJsonFileWriter, JsonFileWriter>();

        services.AddSingleton<IRegistryService, RegistryService>();
        services.AddSingleton<IAppSettingsJsonWriterService, AppSettingsJsonWriterService>();

        services.AddSingleton<IDbConnectionFactory, SqlConnectionFactory>();
        services.AddSingleton<ISqlQueryProviderFactory, SqlQueryProviderFactory>();
        services.AddSingleton(typeof(ISqlQueryProvider<>), typeof(SqlQueryProvider<>));
        services.AddSingleton<ISqlServerPolicies, SqlServerPolicies>();
        services.AddSingleton<IConnectionStringProtocolResolver, ConnectionStringProtocolResolver>();
        services.AddSingleton<ISqlServerHealthCheck, SqlServerHealthCheck>();

        services.AddSingleton<IMigrationRunnerFactory, MigrationRunnerFactory>();

        services.AddSingleton<IDapperWrapper, DapperWrapper>();

        services.AddSingleton<ICompanyInitializer, CompanyInitializer>();

        services.AddSingleton<IIntegrationInitializerFactory, IntegrationInitializerFactory>();

        services.AddSingleton<ILicenseManager, AtlasLicenseManager>();
        services.AddSingleton<LicensingRetryPolicy>();

        services.AddScoped<IAccessTokenCache, AccessTokenCache>();

        services.AddSingleton<IBlobStorageClient, AzureStorageClient>();

        services.AddHealthChecks()
            .AddCheck<IntegrationHealthCheck>("integrations");

        services.AddHttpClient<MiveNia.Exporter.Core.Http.FileHttpClient>();

        services.ConfigureQuartz((quartz, _) =>
        {
            // Runs when the Quartz options are built and reads the company keys from configuration
            // at that point; each key becomes the trigger group, keeping trigger identities
            // distinct per company.
            foreach (var company in _configuration.GetSection("Companies").GetChildren())
            {
                // A simple schedule with no repeat fires once, immediately when the scheduler
                // starts.
                quartz.ScheduleJob<CompanyInitializationJob>(trigger => trigger
                    .WithIdentity(nameof(CompanyInitializationJob), company.Key)
                    .WithSimpleSchedule()
                    .StartNow());
            }

            if (enableAutoUpdate)
            {
                // A missing value gives null and falls back to 5 minutes; a setting of 15 makes
                // the job fire at start and then every 15 minutes indefinitely.
                var autoUpdateInterval = _configuration.GetValue<int?>("AutoUpdateIntervalMinutes");

                quartz.ScheduleJob<AutoUpdateJob>(trigger => trigger
                    .WithIdentity(nameof(AutoUpdateJob))
                    .WithSimpleSchedule(x => x.WithIntervalInMinutes(autoUpdateInterval ?? 5).RepeatForever())
                    .StartNow());
            }
        });


        if (enableAutoUpdate)
        {
            // One shared updater; the Ed25519 checker in OnlyVerifySoftwareDownloads mode checks
            // signatures on downloaded packages, and its log output goes to the application's
            // ILogger through NetSparkleLogger.
            services.AddSingleton(ctx => new SparkleUpdater("https://auto-update-v1.updates.example/appcast.xml", new Ed25519Checker(SecurityMode.OnlyVerifySoftwareDownloads, "ED25519_PUBLIC_KEY_PLACEHOLDER"))
            {
                LogWriter = new NetSparkleLogger<SparkleUpdater>(ctx.GetService<Microsoft.Extensions.Logging.ILogger<SparkleUpdater>>())
            });
            services.AddTransient<AutoUpdater>();
            services.AddTransient<ISparkleService, SparkleService>();
        }
    }
}
