/*
 * Tests JobRpcService company isolation. ArrangeAsync schedules an Export job in three groups, two
 * for the calling company and one for another. It builds a CompanyContext from the harness and
 * wraps it in a CompanyInterceptor, which runs before the handler. Listing must return only the
 * caller's group for the requested integration. Pause or resume on another company's group must
 * fail with PermissionDenied, while the caller's own trigger moves between Paused and Normal.
 */
using Grpc.Core;
using Microsoft.Extensions.Logging.Abstractions;
using MiveNia.Exporter.Core.Grpc;
using MiveNia.Exporter.Core.Quartz;
using MiveNia.Exporter.Protobuf;
using Quartz;
using Xunit;
using JobRpcService = MiveNia.Exporter.Core.Quartz.JobRpcService;

namespace MiveNia.Exporter.Tests.Core;

public class JobRpcServiceTests
{
    /// <summary>
    /// The caller owns the returned harness and must dispose it. Each test does so with a using
    /// declaration.
    /// </summary>
    private static async Task<(CoreHarness Core, JobRpcService Service, CompanyInterceptor Interceptor)> ArrangeAsync()
    {
        var core = new CoreHarness("acme", "globex");
        // The group acme:tester shares the prefix of acme:test, so a prefix match would wrongly
        // include it. Listing integration test must return only the exact group.
        foreach (var group in new[] { "acme:test", "acme:tester", "globex:test" })
        {
            // The cron expression fires daily at midnight, so no trigger fires during the test.
            // DisplayName is stored in the job data for ListJobs to return.
            await core.Schedulers.Scheduler.ScheduleJob(
                JobBuilder.Create<TestIntegration.NoOpJob>().WithIdentity("Export", group).UsingJobData(JobDataMapKeys.DisplayName, "Export documents").Build(),
                TriggerBuilder.Create().WithIdentity("Export", group).WithCronSchedule("0 0 0 1/1 * ? *").Build());
        }

        var context = new MiveNia.Exporter.Core.Company.CompanyContext(NullLogger<MiveNia.Exporter.Core.Company.CompanyContext>.Instance, core.Companies, core.Db, core.Licenses);
        return (core, new JobRpcService(NullLogger<JobRpcService>.Instance, context, core.Schedulers), new CompanyInterceptor(context));
    }

    [Fact]
    public async Task ListJobs_ListsOnlyTheCallingCompanysGroups()
    {
        var (core, service, interceptor) = await ArrangeAsync();
        using var _ = core;

        // Calling through the interceptor lets it establish the company before ListJobs runs.
        var response = await interceptor.UnaryServerHandler(new ListJobsRequest { IntegrationId = "test" }, new TestServerCallContext("acme"), service.ListJobs);

        var job = Assert.Single(response.Jobs);
        Assert.Equal("acme:test", job.Group);
        Assert.Equal("Export documents", job.DisplayName);
        Assert.Equal(nameof(TriggerState.Normal), job.Status);
    }

    [Fact]
    public async Task PauseAndResume_WorkOnOwnGroup_AndRefuseAnotherCompanysGroup()
    {
        var (core, service, interceptor) = await ArrangeAsync();
        using var _ = core;
        var scheduler = core.Schedulers.Scheduler;
        var call = new TestServerCallContext("acme");

        // The pause is refused through the interceptor. The next line checks that resume is
        // refused when called directly on the service with the same call context.
        var refused = await Assert.ThrowsAsync<RpcException>(() => interceptor.UnaryServerHandler(new PauseJobRequest { Name = "Export", Group = "globex:test" }, call, service.PauseJob));
        await Assert.ThrowsAsync<RpcException>(() => service.ResumeJob(new ResumeJobRequest { Name = "Export", Group = "globex:test" }, call));
        await service.PauseJob(new PauseJobRequest { Name = "Export", Group = "acme:test" }, call);
        var paused = await scheduler.GetTriggerState(new TriggerKey("Export", "acme:test"));
        await service.ResumeJob(new ResumeJobRequest { Name = "Export", Group = "acme:test" }, call);

        Assert.Equal(Grpc.Core.StatusCode.PermissionDenied, refused.StatusCode);
        // The refused requests left the other company's trigger untouched.
        Assert.Equal(TriggerState.Normal, await scheduler.GetTriggerState(new TriggerKey("Export", "globex:test")));
        Assert.Equal(TriggerState.Paused, paused);
        Assert.Equal(TriggerState.Normal, await scheduler.GetTriggerState(new TriggerKey("Export", "acme:test")));
    }
}
