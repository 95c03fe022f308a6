/*
 * gRPC handlers that list, pause and resume scheduler jobs whose groups are named
 * "company:integration". Each call takes the first scheduler from the factory and limits its work
 * to the current company's groups. ListJobs gathers matching job keys and reads each job's detail,
 * triggers and trigger states into a response. PauseJob and ResumeJob first check the group prefix
 * through EnsureCompanyGroup, then act on the job key and log it.
 */
using Microsoft.Extensions.Logging;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Quartz;
using Quartz.Impl.Matchers;
using MiveNia.Exporter.Core.Company;
using System;
using System.Threading.Tasks;
using MiveNia.Exporter.Protobuf;

namespace MiveNia.Exporter.Core.Quartz
{
    /// <summary>
    /// gRPC surface for listing, pausing and resuming jobs, limited to the caller's company groups.
    /// </summary>
    public class JobRpcService : Protobuf.JobRpcService.JobRpcServiceBase
    {
        private readonly ILogger<JobRpcService> _logger;
        /// <summary>
        /// Supplies CompanyName, the text before the first colon of every job group this service
        /// reads or changes.
        /// </summary>
        private readonly ICompanyContext _companyContext;
        private readonly ISchedulerFactory _schedulerFactory;

        public JobRpcService(ILogger<JobRpcService> logger, ICompanyContext companyContext, ISchedulerFactory schedulerFactory)
        {
            _logger = logger;
            _companyContext = companyContext;
            _schedulerFactory = schedulerFactory;
        }

        public override async Task<ListJobsResponse> ListJobs(ListJobsRequest request, ServerCallContext context)
        {
            var scheduler = await _schedulerFactory.GetFirstSchedulerAsync(context.CancellationToken).ConfigureAwait(false);

            var response = new ListJobsResponse();
            // An empty id lists every group of the company; any other id lists its own group only.
            var groupMatcher = string.IsNullOrEmpty(request.IntegrationId)
                ? GroupMatcher<JobKey>.GroupStartsWith($"{_companyContext.CompanyName}:")
                : GroupMatcher<JobKey>.GroupEquals($"{_companyContext.CompanyName}:{request.IntegrationId}");
            // The matcher's trailing colon keeps company c1 from matching groups of company c10,
            // since "c10:x" does not start with "c1:".
            var jobKeys = await scheduler.GetJobKeys(groupMatcher, context.CancellationToken).ConfigureAwait(false);
            foreach (var jobKey in jobKeys)
            {
                // Triggers, job detail and each trigger's state are fetched in separate awaited
                // calls, one job after another.
                var triggers = await scheduler.GetTriggersOfJob(jobKey, context.CancellationToken).ConfigureAwait(false);
                var job = await scheduler.GetJobDetail(jobKey, context.CancellationToken).ConfigureAwait(false);
                // The job's "displayName" data entry is used when present; otherwise the job key
                // name stands in.
                var displayName = job.JobDataMap.ContainsKey("displayName") ? job.JobDataMap["displayName"].ToString() : jobKey.Name;
                // A job with no triggers will never fire again, so it is reported once as
                // Complete.
                if (triggers.Count == 0)
                {
                    response.Jobs.Add(new Protobuf.Job
                    {
                        Group = jobKey.Group,
                        Name = jobKey.Name,
                        DisplayName = displayName,
                        Status = TriggerState.Complete.ToString()
                    });
                    continue;
                }
                
                // Each trigger gets its own row, so a job with two triggers appears twice.
                foreach (var trigger in triggers)
                {
                    var state = await scheduler.GetTriggerState(trigger.Key, context.CancellationToken).ConfigureAwait(false);

                    // Group and Name are sent as the raw JobKey parts, which a client can pass
                    // back to PauseJob or ResumeJob.
                    response.Jobs.Add(new Protobuf.Job
                    {
                        Group = jobKey.Group,
                        Name = jobKey.Name,
                        DisplayName = displayName,
                        NextFireTime = (trigger.GetNextFireTimeUtc() ?? DateTimeOffset.MinValue).ToTimestamp(),
                        PreviousFireTime = (trigger.GetPreviousFireTimeUtc() ?? DateTimeOffset.MinValue).ToTimestamp(),
                        Status = state.ToString()
                    });
                }
            }

            return response;
        }

        public override async Task<PauseJobResponse> PauseJob(PauseJobRequest request, ServerCallContext context)
        {
            var scheduler = await _schedulerFactory.GetFirstSchedulerAsync(context.CancellationToken).ConfigureAwait(false);
            
            // The check runs before any scheduler call, so a group owned by another company is
            // rejected with PermissionDenied. Null is treated as empty.
            EnsureCompanyGroup(request.Group);
            // The job key is built straight from the request, so pausing only reaches jobs within
            // the checked company.
            var jobKey = new JobKey(request.Name, request.Group);
            await scheduler.PauseJob(jobKey, context.CancellationToken).ConfigureAwait(false);
            // The log message holds the JobKey text, which Quartz writes as group.name.
            _logger.LogInformation($"Paused {jobKey}");
            
            return new PauseJobResponse();
        }
        
        public override async Task<ResumeJobResponse> ResumeJob(ResumeJobRequest request, ServerCallContext context)
        {
            var scheduler = await _schedulerFactory.GetFirstSchedulerAsync(context.CancellationToken).ConfigureAwait(false);
            
            // The same company check as in PauseJob runs before the scheduler is touched.
            EnsureCompanyGroup(request.Group);
            var jobKey = new JobKey(request.Name, request.Group);
            await scheduler.ResumeJob(jobKey, context.CancellationToken).ConfigureAwait(false);
            _logger.LogInformation($"Resumed {jobKey}");
            
            return new ResumeJobResponse();
        }

        private void EnsureCompanyGroup(string group)
        {
            // Only the text before the first colon is compared: "c1:i7" gives "c1", and a group
            // with no colon is compared whole, so group "c1" also passes.
            var companyName = (group ?? string.Empty).Split(':')[0];
            // The comparison is ordinal and so case-sensitive: a group starting "C1:" is rejected
            // for company "c1".
            if (!string.Equals(companyName, _companyContext.CompanyName, StringComparison.Ordinal))
                throw new RpcException(new Status(global::Grpc.Core.StatusCode.PermissionDenied, "Job group does not belong to the current company"));
        }
    }
}
