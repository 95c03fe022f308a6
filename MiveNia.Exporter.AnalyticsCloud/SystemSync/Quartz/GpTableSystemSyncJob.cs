using Microsoft.Extensions.Logging;
using MiveNia.Exporter.AnalyticsCloud.SystemSync.Clients;
using MiveNia.Exporter.Core.Quartz;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql.Attributes;
using MiveNia.Exporter.Core.Utilities;
using Quartz;

namespace MiveNia.Exporter.AnalyticsCloud.SystemSync.Quartz
{
    /// <summary>
    /// Reads the whole GP table that TTable describes (its Load.{TTable}.sql), in pages of
    /// ApiBatchSize rows ordered by its keys, and posts every page to the Analytics Cloud API.
    /// All pages of one run carry the same query time.
    /// </summary>
    [DisallowConcurrentExecution]
    public class GpTableSystemSyncJob<TTable> : BaseJob
        where TTable : class
    {
        private readonly ILogger<GpTableSystemSyncJob<TTable>> _logger;
        private readonly IAnalyticsCloudContext _context;
        private readonly IRepository<TTable> _repository;
        private readonly ISystemSyncClient _client;
        private readonly IDateTimeOffsetProvider _dateTimeOffsetProvider;

        public GpTableSystemSyncJob(
            ILogger<GpTableSystemSyncJob<TTable>> logger,
            IAnalyticsCloudContext context,
            IRepository<TTable> repository,
            ISystemSyncClient client,
            IDateTimeOffsetProvider dateTimeOffsetProvider) : base(logger)
        {
            _logger = logger;
            _context = context;
            _repository = repository;
            _client = client;
            _dateTimeOffsetProvider = dateTimeOffsetProvider;
        }

        public override async Task Execute(CancellationToken cancellationToken = default)
        {
            var pageSize = _context.IntegrationOptions.ApiBatchSize;
            var orderBy = string.Join(", ", KeyAttribute.GetKeyNames<TTable>());
            var queryTime = _dateTimeOffsetProvider.UtcNow;

            // Row numbers start at 1; a short or empty page is the last one.
            var startIndex = 1;
            var total = 0;
            List<TTable> page;
            do
            {
                page = await _repository.ReadPageAsync(null, orderBy, pageSize, startIndex, cancellationToken: cancellationToken).ConfigureAwait(false);

                if (page.Count > 0)
                {
                    await _client.PostRows(typeof(TTable).Name, queryTime, page, cancellationToken).ConfigureAwait(false);
                }

                total += page.Count;
                startIndex += pageSize;
            }
            while (page.Count > 0 && page.Count == pageSize);

            _logger.LogDebug($"Synced {total} {typeof(TTable).Name} rows.");
        }
    }

    /// <summary>
    /// Schedules a GpTableSystemSyncJob for one table type.
    /// </summary>
    public static class GpTableSystemSyncJob
    {
        /// <summary>
        /// The name keys the job and its trigger in the group and is shown as its display name.
        /// </summary>
        public static Task Schedule<TTable>(
            IScheduler scheduler,
            string group,
            string name,
            Action<SimpleScheduleBuilder> scheduleConfig,
            CancellationToken cancellationToken = default)
            where TTable : class
        {
            return scheduler.ScheduleJob(
                JobBuilder.Create<GpTableSystemSyncJob<TTable>>()
                    .WithIdentity(name, group)
                    .UsingJobData(JobDataMapKeys.DisplayName, name)
                    .Build(),
                TriggerBuilder.Create()
                    .WithIdentity(name, group)
                    .WithSimpleSchedule(scheduleConfig)
                    .StartNow()
                    .Build(),
                cancellationToken);
        }
    }
}
