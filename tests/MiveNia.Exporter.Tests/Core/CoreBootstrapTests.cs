/*
 * Builds the core services through CoreServiceBootstrapper over in-memory configuration and checks
 * the result. The auto-update trigger and SparkleUpdater appear only in Production with updates
 * allowed. A company initialization job brings each configured company to Ok after start-up, and
 * health checks report on it.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Discovery;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using MiveNia.Exporter.Core;
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.FluentMigrator;
using MiveNia.Exporter.Core.Licensing;
using MiveNia.Exporter.Core.Sql;
using NetSparkleUpdater;
using Quartz;
using Xunit;

namespace MiveNia.Exporter.Tests.Core;

public class CoreBootstrapTests
{
    /// <summary>
    /// A minimal host environment; of its properties, only EnvironmentName differs between tests.
    /// </summary>
    private sealed class TestWebHostEnvironment : IWebHostEnvironment
    {
        public string EnvironmentName { get; set; }
        public string ApplicationName { get; set; } = "MiveNia.Exporter.Tests";
        public string ContentRootPath { get; set; } = AppContext.BaseDirectory;
        public IFileProvider ContentRootFileProvider { get; set; } = new NullFileProvider();
        public string WebRootPath { get; set; } = AppContext.BaseDirectory;
        public IFileProvider WebRootFileProvider { get; set; } = new NullFileProvider();
    }

    /// <summary>
    /// Registers the configuration, environment and logging the bootstrapper reads, then runs it.
    /// Each company becomes a Companies:&lt;name&gt;:ConnectionString entry, and allowUpdates is
    /// stored as the AllowUpdates string.
    /// </summary>
    private static ServiceCollection Bootstrap(string environment, bool allowUpdates, params string[] companies)
    {
        var settings = companies.ToDictionary(z => $"Companies:{z}:ConnectionString", z => (string)$"Server=sql1;Database={z}");
        settings["AllowUpdates"] = allowUpdates.ToString();
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(settings).Build());
        var env = new TestWebHostEnvironment { EnvironmentName = environment };
        services.AddSingleton<IWebHostEnvironment>(env);
        services.AddSingleton<IHostEnvironment>(env);
        services.AddLogging();
        // Quartz keeps the logger factory in a static; one that the provider does not dispose keeps other tests' schedulers logging.
        services.AddSingleton<ILoggerFactory>(NullLoggerFactory.Instance);
        // An earlier test's container may have disposed the factory that the static holds now.
        global::Quartz.Logging.LogContext.SetCurrentLogProvider(NullLoggerFactory.Instance);
        services.BootstrapFrom<CoreServiceBootstrapper>();
        return services;
    }

    /// <summary>
    /// The rows are Development with updates allowed, Production allowed and Production disallowed;
    /// only the middle row expects the job and updater.
    /// </summary>
    [Theory]
    [InlineData("Development", true, false)]
    [InlineData("Production", true, true)]
    [InlineData("Production", false, false)]
    public void AutoUpdateJob_OnlyOutsideDevelopment_WhenUpdatesAllowed(string environment, bool allowUpdates, bool expected)
    {
        var services = Bootstrap(environment, allowUpdates);
        using var provider = services.BuildServiceProvider();

        // Triggers are read from QuartzOptions, so no scheduler has to start for this check.
        var triggers = provider.GetRequiredService<IOptions<QuartzOptions>>().Value.Triggers;

        Assert.Equal(expected, triggers.Any(z => z.Key.Name == "AutoUpdateJob"));
        Assert.Equal(expected, provider.GetService<SparkleUpdater>() != null);
    }

    [Fact]
    public async Task CompanyInitializationJob_RunsPerCompanyAtStart_AndHealthChecksReport()
    {
        var services = Bootstrap("Production", false, "acme");
        // These doubles are registered after bootstrapping, so as the last registrations they are
        // the ones the provider resolves for these services.
        var db = new FakeDbConnectionFactory();
        services.AddSingleton<IDbConnectionFactory>(db);
        services.AddSingleton<IMigrationRunnerFactory>(new FakeMigrationRunnerFactory());
        services.AddSingleton<ILicenseManager>(new TestLicenseManager());
        // A unique scheduler name keeps this scheduler apart from the others in the same process.
        services.Configure<QuartzOptions>(z => z.SchedulerName = "core-bootstrap-" + Guid.NewGuid());
        MiveNia.Exporter.Core.Quartz.ServiceCollectionExtensions.AddQuartzHostedService(services);
        await using var provider = services.BuildServiceProvider();
        var hosted = provider.GetServices<IHostedService>().ToList();
        var companies = provider.GetRequiredService<ICompanyInitializer>();

        foreach (var service in hosted)
        {
            // Starting the hosted services starts the scheduler, and acme's initialization then
            // runs in the background.
            await service.StartAsync(default);
        }

        // Polls at most 100 times, 100 ms apart, which is about ten seconds, for acme to reach Ok.
        for (var i = 0; i < 100 && companies.GetStatus("acme").StatusCode != StatusCode.Ok; i++)
        {
            await Task.Delay(100);
        }

        var health = await provider.GetRequiredService<HealthCheckService>().CheckHealthAsync();
        // QuartzHostedService.StopAsync would shut down every scheduler in the process, other tests' too.
        await (await provider.GetRequiredService<ISchedulerFactory>().GetScheduler()).Shutdown();

        Assert.Equal(StatusCode.Ok, companies.GetStatus("acme").StatusCode);
        // The recorded SELECT 1; shows that the fake connection was used during start-up or the
        // health check.
        Assert.Contains("SELECT 1;", db.Connection.Commands);
        // Both the integrations entry and the Scheduler entry show that these health checks were
        // registered.
        Assert.Equal(HealthStatus.Healthy, health.Entries["integrations"].Status);
        Assert.True(health.Entries.ContainsKey("Scheduler"));
    }
}
