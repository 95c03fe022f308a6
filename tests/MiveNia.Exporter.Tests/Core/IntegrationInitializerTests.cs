/*
 * Tests the integration initializer's stages (licence, migration, authentication, job scheduling)
 * through the harness's licensing, migration and test-integration switches. After each run it
 * inspects the scheduler's job keys in the company:integration group. The license refresh job must
 * survive every failure, while the Export job must exist only after a fully successful run.
 * Further tests cover revoking and restoring through LicenseRefreshJob, a failed authentication
 * refresh, recovery once migrations are missing, and ResetAsync when a settings reload throws.
 */
using FluentMigrator.Runner.Exceptions;
using Microsoft.Extensions.Logging.Abstractions;
using MiveNia.Exporter.Core;
using MiveNia.Exporter.Core.Integrations;
using MiveNia.Exporter.Core.Licensing;
using Quartz;
using Quartz.Impl.Matchers;
using Xunit;

namespace MiveNia.Exporter.Tests.Core;

public class IntegrationInitializerTests
{
    /// <summary>
    /// Each row names the stage forced to fail and the status expected. Null means every stage
    /// passes and the result is Ok.
    /// </summary>
    [Theory]
    [InlineData("licence", StatusCode.Unlicensed)]
    [InlineData("migration", StatusCode.MigrationError)]
    [InlineData("authentication", StatusCode.NotAuthenticated)]
    [InlineData("jobs", StatusCode.SchedulerError)]
    [InlineData(null, StatusCode.Ok)]
    public async Task InitializeAsync_StopsAtTheFailingStage(string failingStage, StatusCode expected)
    {
        using var core = new CoreHarness("acme");
        core.Licenses.Licensed = failingStage != "licence";
        core.Migrations.Throw = failingStage == "migration" ? new InvalidOperationException("no schema") : null;
        core.Integration.AuthFailure = failingStage == "authentication" ? StatusCode.NotAuthenticated : null;
        core.Integration.SchedulingFails = failingStage == "jobs";

        var status = await core.Integration.InitializeAsync("acme");

        Assert.Equal(expected, status.StatusCode);
        // MigrateUp runs exactly once unless the licence check failed, so a licence failure must
        // stop before migration.
        Assert.Equal(failingStage == "licence" ? 0 : 1, core.Migrations.Calls.Count(z => z == "MigrateUp"));
        var jobs = await core.Schedulers.Scheduler.GetJobKeys(GroupMatcher<JobKey>.GroupEquals("acme:test"));
        // LicenseRefreshJob is scheduled in every case, including the licence failure, so a later
        // refresh can restore the integration.
        Assert.Contains(jobs, z => z.Name == nameof(LicenseRefreshJob));
        // Export is present only when the whole initialization reached Ok.
        Assert.Equal(expected == StatusCode.Ok, jobs.Any(z => z.Name == "Export"));
    }

    [Fact]
    public async Task LicenseRefreshJob_RevokesThenRelicenses_KeepingItsOwnJob()
    {
        using var core = new CoreHarness("acme");
        await core.Integration.InitializeAsync("acme");
        using var context = core.CreateContext("acme");
        var job = new LicenseRefreshJob(NullLogger<LicenseRefreshJob>.Instance, context, new IntegrationInitializerFactory(new IIntegrationInitializer[] { core.Integration }));
        var args = new LicenseRefreshJobArgs { IntegrationId = "test" };

        // The job runs twice. The first run, with licensing off, revokes. The second, with
        // licensing back on, restores. The job keys are captured in between.
        core.Licenses.Licensed = false;
        await job.Execute(args);
        var revoked = core.Integration.GetStatus("acme").StatusCode;
        var keysAfterRevoke = await core.Schedulers.Scheduler.GetJobKeys(GroupMatcher<JobKey>.GroupEquals("acme:test"));
        core.Licenses.Licensed = true;
        await job.Execute(args);

        Assert.Equal(StatusCode.Unlicensed, revoked);
        // After revocation only the refresh job remains in the group, so it can still run the
        // second time.
        Assert.Equal(new[] { nameof(LicenseRefreshJob) }, keysAfterRevoke.Select(z => z.Name));
        Assert.Equal(StatusCode.Ok, core.Integration.GetStatus("acme").StatusCode);
    }

    [Fact]
    public async Task RefreshAuthentication_Failure_RevokesAndStopsJobs()
    {
        using var core = new CoreHarness("acme");
        await core.Integration.InitializeAsync("acme");

        // An Unauthorized result from the authentication step must be reported as
        // NotAuthenticated, with the group's jobs removed.
        core.Integration.AuthFailure = StatusCode.Unauthorized;
        await core.Integration.RefreshAuthenticationAsync("acme");

        Assert.Equal(StatusCode.NotAuthenticated, core.Integration.GetStatus("acme").StatusCode);
        var jobs = await core.Schedulers.Scheduler.GetJobKeys(GroupMatcher<JobKey>.GroupEquals("acme:test"));
        Assert.Equal(new[] { nameof(LicenseRefreshJob) }, jobs.Select(z => z.Name));
    }

    [Fact]
    public async Task InitializeAsync_AfterAMigrationError_ReachesOk_WhenTheIntegrationHasNoMigrations()
    {
        using var core = new CoreHarness("acme");
        core.Migrations.Throw = new InvalidOperationException("server down");
        await core.Integration.InitializeAsync("acme");

        // On the retry, MissingMigrationsException counts as nothing to migrate, so a run that
        // failed earlier now reaches Ok.
        core.Migrations.Throw = new MissingMigrationsException();
        var status = await core.Integration.InitializeAsync("acme");

        Assert.Equal(StatusCode.Ok, status.StatusCode);
    }

    [Fact]
    public async Task ResetAsync_LeavesTheCompanyInTheCompanyOptions_WhenTheSettingsReloadFails()
    {
        // globex lacks the integration's settings table, so each reload that reads it fails.
        using var core = new CoreHarness(new FailingSettingsProvider { Tag = "test", FailsFor = "globex" }, "acme", "globex");
        await Assert.ThrowsAsync<InvalidOperationException>(() => core.Integration.InitializeAsync("acme"));

        // Reset also throws InvalidOperationException from the failing reload.
        await Assert.ThrowsAsync<InvalidOperationException>(() => core.Integration.ResetAsync("acme"));

        // Even after the failed reset, the company must still be present in the company options.
        Assert.True(core.CompanyInitializer.Exists("acme"));
    }
}
