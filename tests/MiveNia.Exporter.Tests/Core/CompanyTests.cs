/*
 * Drives the company gRPC service against the CoreHarness doubles. Listing reports company and
 * integration statuses. Creation refuses duplicates, and on success it writes settings, migrates
 * and initializes. Removal undoes creation and stops the company's running Quartz jobs. Connection
 * tests report success or a failure message, and reinitialize and licence refresh report the
 * integration's licence state. Two tests also back the harness with the shared JSON settings file.
 */
using Grpc.Core;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Protobuf;
using Newtonsoft.Json.Linq;
using Quartz;
using Xunit;
using StatusCode = MiveNia.Exporter.Protobuf.StatusCode;

namespace MiveNia.Exporter.Tests.Core;

public class CompanyTests
{
    [Fact]
    public async Task ListCompanies_ReportsCompanyAndIntegrationStatuses()
    {
        using var core = new CoreHarness("acme", "globex");
        await core.CompanyInitializer.InitializeAsync("acme");
        await core.Integration.InitializeAsync("acme");
        // Throw is set only after acme is done, so every migration call from here on fails and
        // just globex meets the error.
        core.Migrations.Throw = new InvalidOperationException("schema locked");
        await core.CompanyInitializer.InitializeAsync("globex");

        var response = await core.CreateCompanyService().ListCompanies(new ListCompaniesRequest(), new TestServerCallContext());

        var acme = response.Companies.Single(z => z.Name == "acme");
        var globex = response.Companies.Single(z => z.Name == "globex");
        Assert.Equal(StatusCode.Ok, acme.InitializationStatus.StatusCode);
        Assert.Equal(StatusCode.Ok, acme.Integrations.Single(z => z.Id == "test").InitializationStatus.StatusCode);
        // The migration exception's message is carried into the status, and globex's integration
        // stays NotReady because it was never initialized.
        Assert.Equal(StatusCode.MigrationError, globex.InitializationStatus.StatusCode);
        Assert.Equal("schema locked", globex.InitializationStatus.ErrorMessage);
        Assert.Equal(StatusCode.NotReady, globex.Integrations.Single().InitializationStatus.StatusCode);
    }

    /// <summary>
    /// Each row collides with the harness's single company acme, first by name and then by
    /// database, since acme's connection string uses Database=acme.
    /// </summary>
    [Theory]
    [InlineData("acme", "other-db")]
    [InlineData("new-name", "acme")]
    public async Task CreateCompany_RefusesDuplicateNameOrDatabase(string name, string database)
    {
        using var core = new CoreHarness("acme");
        var request = new CreateCompanyRequest { NewCompany = new NewCompanyDTO { CompanyName = name, SqlServer = "sql1", Database = database, User = "sa", Password = "x" } };

        var error = await Assert.ThrowsAsync<RpcException>(() => core.CreateCompanyService().CreateCompany(request, new TestServerCallContext()));

        Assert.Equal(Grpc.Core.StatusCode.AlreadyExists, error.StatusCode);
        // No migration call shows that the refusal comes before any initialization work.
        Assert.Empty(core.Migrations.Calls);
    }

    [Fact]
    public async Task CreateCompany_WritesSettingsAndInitializes_RemoveCompany_RemovesIt()
    {
        if (OperatingSystem.IsWindows())
        {
            return; // On Windows the connection string goes to the registry.
        }

        // This harness starts with no companies, so the created company's integration list holds
        // only the test integration.
        using var core = new CoreHarness(true);
        // A unique name keeps runs apart in the settings file, which the harness creates only when
        // it is missing and never clears.
        var name = "created-" + Guid.NewGuid().ToString("N");
        var service = core.CreateCompanyService();
        var request = new CreateCompanyRequest { NewCompany = new NewCompanyDTO { CompanyName = name, SqlServer = "sql9", Database = name, User = "sa", Password = "x" } };

        var created = await service.CreateCompany(request, new TestServerCallContext());

        Assert.Equal(StatusCode.Ok, created.Company.InitializationStatus.StatusCode);
        Assert.Equal(StatusCode.Ok, created.Company.Integrations.Single().InitializationStatus.StatusCode);
        Assert.Contains("MigrateUp", core.Migrations.Calls);
        // The service stores the company under Companies:<name>:ConnectionString in the JSON file,
        // with the server, certificate trust and application name added.
        var saved = (string)JObject.Parse(File.ReadAllText(CoreHarness.SettingsPath))["Companies"][name]["ConnectionString"];
        Assert.Contains("sql9", saved);
        Assert.Contains("Trust Server Certificate=True", saved);
        Assert.Contains($"Application Name=\"{MiveNia.Exporter.Core.App.ApplicationName}\"", saved);
        Assert.True(core.CompanyInitializer.Exists(name));

        // With DeleteExporterData set, removal is expected to roll migrations back, which the
        // RollbackToVersion call below confirms.
        var removed = await service.RemoveCompany(new RemoveCompanyRequest { CompanyName = name, DeleteExporterData = true }, new TestServerCallContext());

        Assert.Equal(name, removed.CompanyName);
        Assert.Equal(string.Empty, removed.ErrorMessage);
        Assert.Null(JObject.Parse(File.ReadAllText(CoreHarness.SettingsPath))["Companies"][name]);
        Assert.False(core.CompanyInitializer.Exists(name));
        Assert.Contains("RollbackToVersion", core.Migrations.Calls);
        // Once the company is gone, the integration reports NotReady for it again.
        Assert.Equal(MiveNia.Exporter.Core.StatusCode.NotReady, core.Integration.GetStatus(name).StatusCode);
    }

    [Fact]
    public async Task TestConnection_FailsWithMessage_WhenNoServerAnswers()
    {
        using var core = new CoreHarness();
        // Port 1 on the loopback address is used so the real SqlConnectionFactory fails to
        // connect, and its message should reach the response.
        var request = new TestConnectionRequest { Company = new NewCompanyDTO { SqlServer = "tcp:127.0.0.1,1", Database = "db", User = "sa", Password = "x" } };

        var response = await core.CreateCompanyService(new SqlConnectionFactory()).TestConnection(request, new TestServerCallContext());

        Assert.False(response.Connected);
        Assert.False(string.IsNullOrWhiteSpace(response.ErrorMessage));
    }

    [Fact]
    public async Task TestConnection_Connects_TrustingTheServerCertificate()
    {
        using var core = new CoreHarness();
        var request = new TestConnectionRequest { Company = new NewCompanyDTO { SqlServer = "sql1", Database = "db", User = "sa", Password = "x" } };

        // The default fake factory accepts any string and records it, so the test can inspect what
        // the service built.
        var response = await core.CreateCompanyService().TestConnection(request, new TestServerCallContext());

        Assert.True(response.Connected);
        // Parsing the recorded string checks the server, database and TrustServerCertificate flag
        // that the service put into it.
        var builder = new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(Assert.Single(core.Db.ConnectionStrings));
        Assert.Equal(("sql1", "db", true), (builder.DataSource, builder.InitialCatalog, builder.TrustServerCertificate));
    }

    [Fact]
    public async Task ReinitializeAndRefreshLicenses_ReportIntegrationStatus()
    {
        using var core = new CoreHarness("acme");
        // With Licensed false, reinitializing leaves the company Ok but the integration
        // Unlicensed. Flipping the flag before RefreshLicenses shows that the refresh asks the
        // licence manager again.
        core.Licenses.Licensed = false;
        var service = core.CreateCompanyService();

        var first = await service.ReinitializeCompany(new ReinitializeCompanyRequest { CompanyName = "acme" }, new TestServerCallContext());
        core.Licenses.Licensed = true;
        var refreshed = await service.RefreshLicenses(new RefreshLicensesRequest { CompanyName = "acme" }, new TestServerCallContext());

        Assert.Equal(StatusCode.Ok, first.Company.InitializationStatus.StatusCode);
        Assert.Equal(StatusCode.Unlicensed, first.Company.Integrations.Single().InitializationStatus.StatusCode);
        Assert.Equal(StatusCode.Ok, refreshed.Company.Integrations.Single().InitializationStatus.StatusCode);
    }

    /// <summary>
    /// Jobs may be grouped by company name alone or as company:integration, the form
    /// TestIntegration uses, and removal has to stop both kinds.
    /// </summary>
    [Theory]
    [InlineData("acme")]
    [InlineData("acme:test")]
    public async Task RemoveCompany_StopsEachRunningJob_OfTheCompany(string group)
    {
        using var core = new CoreHarness(true, "acme");
        var scheduler = core.Schedulers.Scheduler;
        await scheduler.Start();
        foreach (var name in new[] { "first", "second" })
        {
            await scheduler.ScheduleJob(JobBuilder.Create<RunsUntilInterruptedJob>().WithIdentity(name, group).Build(), TriggerBuilder.Create().StartNow().Build());
        }

        // Polls until both jobs are really executing, so removal has running jobs to interrupt.
        while ((await scheduler.GetCurrentlyExecutingJobs()).Count < 2)
        {
            await Task.Delay(50);
        }

        // WaitAsync caps the wait at 20 seconds, so a job that never stops fails the test instead
        // of hanging it.
        await core.CreateCompanyService().RemoveCompany(new RemoveCompanyRequest { CompanyName = "acme" }, new TestServerCallContext()).WaitAsync(TimeSpan.FromSeconds(20));

        // This is empty only if removal waited for each interrupted job to finish its half-second
        // tail.
        Assert.Empty(await scheduler.GetCurrentlyExecutingJobs());
    }

    /// <summary>Runs until interrupted, then takes a moment to finish its current step.</summary>
    public class RunsUntilInterruptedJob : IJob
    {
        public async Task Execute(IJobExecutionContext context)
        {
            // ContinueWith swallows the cancellation, so the job goes on to the delay below
            // instead of ending at the interrupt.
            await Task.Delay(Timeout.Infinite, context.CancellationToken).ContinueWith(_ => { });
            // This tail is what shows that removal waits for jobs to complete instead of only
            // signalling them.
            await Task.Delay(500);
        }
    }
}
