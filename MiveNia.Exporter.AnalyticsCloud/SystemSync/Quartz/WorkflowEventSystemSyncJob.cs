/*
 * Runs for one company on a Quartz schedule. Each run builds an ingress client and opens one GP
 * connection. For each event table it loads the pending and export SQL from embedded resources,
 * reads the pending rows and posts them chunk by chunk. After each post it passes that chunk's ids
 * to the export SQL. The static Schedule method registers the job with a simple trigger.
 */
using System.Data;
using System.Data.Common;
using Dapper;
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.AnalyticsCloud.EventExport.Clients;
using MiveNia.Exporter.AnalyticsCloud.EventExport.Clients.Models;
using MiveNia.Exporter.Core.Quartz;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Utilities;
using Quartz;

namespace MiveNia.Exporter.AnalyticsCloud.SystemSync.Quartz
{
    /// <summary>
    /// Posts the pending rows of the three event tables (filled by the GP triggers) to the ingress
    /// API in chunks of ApiBatchSize, and moves each accepted chunk to its Exported table. A
    /// rejected chunk ends the run and stays pending with everything after it.
    /// </summary>
    [DisallowConcurrentExecution]
    public class WorkflowEventSystemSyncJob : BaseJob
    {
        private readonly ILogger<WorkflowEventSystemSyncJob> _logger;
        private readonly IAnalyticsCloudContext _context;
        private readonly IDbConnectionFactory _dbConnectionFactory;
        private readonly IDapperWrapper _dapper;
        private readonly IEmbeddedResourceReader _embeddedResourceReader;
        /// <summary>
        /// A factory instead of an injected client, so each run's client is built from the options
        /// current at that run.
        /// </summary>
        private readonly IEventIngressClientFactory _ingressClientFactory;

        public WorkflowEventSystemSyncJob(
            ILogger<WorkflowEventSystemSyncJob> logger,
            IAnalyticsCloudContext context,
            IDbConnectionFactory dbConnectionFactory,
            IDapperWrapper dapper,
            IEmbeddedResourceReader embeddedResourceReader,
            IEventIngressClientFactory ingressClientFactory) : base(logger)
        {
            _logger = logger;
            _context = context;
            _dbConnectionFactory = dbConnectionFactory;
            _dapper = dapper;
            _embeddedResourceReader = embeddedResourceReader;
            _ingressClientFactory = ingressClientFactory;
        }

        public override async Task Execute(CancellationToken cancellationToken = default)
        {
            var client = _ingressClientFactory.Create(_context.CompanyName);

            // The one connection serves every table's reads and moves and is disposed when Execute
            // returns.
            using var connection = await _dbConnectionFactory.OpenConnectionAsync(_context.CompanyOptions.ConnectionString, cancellationToken).ConfigureAwait(false);

            // Created, then transition, then closed events, so a document's events are sent in the
            // order they can happen.
            await SyncEvents<DocumentCreatedEventDetail>(connection, client, "DocumentCreatedEvent", cancellationToken).ConfigureAwait(false);
            await SyncEvents<DocumentWorkflowTransitionEventDetail>(connection, client, "DocumentWorkflowTransitionEvent", cancellationToken).ConfigureAwait(false);
            await SyncEvents<DocumentClosedEventDetail>(connection, client, "DocumentClosedEvent", cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The table name selects both resources, WorkflowEventSync.Pending.{table}.sql and
        /// WorkflowEventSync.Export.{table}.sql, so each table needs both.
        /// </summary>
        private async Task SyncEvents<T>(DbConnection connection, IEventIngressClient client, string table, CancellationToken cancellationToken)
            where T : DocumentEventDetail
        {
            var pendingSql = await _embeddedResourceReader.GetEmbeddedResourceAsync($"WorkflowEventSync.Pending.{table}.sql").ConfigureAwait(false);
            var exportSql = await _embeddedResourceReader.GetEmbeddedResourceAsync($"WorkflowEventSync.Export.{table}.sql").ConfigureAwait(false);

            var pending = await _dapper.QueryAsync<T>(connection, pendingSql, cancellationToken: cancellationToken).ConfigureAwait(false);

            // With an ApiBatchSize of 100 and 250 pending rows, Chunk yields 100, 100 and 50. A
            // batch size below 1 makes Chunk throw ArgumentOutOfRangeException.
            foreach (var chunk in pending.Chunk(_context.IntegrationOptions.ApiBatchSize))
            {
                // If the post throws, the move below is skipped, so this chunk stays pending. The
                // exception leaves Execute, so any later table is not synced in this run.
                await client.PostEvents(chunk.Select(z => z.ToEvent<T>()).ToList(), cancellationToken).ConfigureAwait(false);

                // The accepted ids go to the move as a spexp.IEvent table.
                var ids = new DataTable();
                ids.Columns.Add("Id", typeof(long));
                foreach (var item in chunk)
                {
                    ids.Rows.Add(item.Id);
                }
                // Dapper sends a DataTable as a SQL Server table-valued parameter only when it
                // carries the type name, and the type must exist in the database.
                ids.SetTypeName("[spexp].[IEvent]");

                // The Ids key binds to @Ids in the export SQL. That SQL runs only after its chunk
                // was accepted.
                await _dapper.ExecuteAsync(connection, exportSql, new Dictionary<string, object> { ["Ids"] = ids }, cancellationToken: cancellationToken).ConfigureAwait(false);

                // Chunk yields arrays, hence Length.
                _logger.LogDebug($"Exported {chunk.Length} {table} rows.");
            }
        }

        /// <summary>
        /// The job and its trigger share the name and group, and the name is also stored as the
        /// display name. Quartz rejects a second Schedule call with the same name and group,
        /// because that job key already exists.
        /// </summary>
        public static Task Schedule(
            IScheduler scheduler,
            string group,
            string name,
            Action<SimpleScheduleBuilder> scheduleConfig,
            CancellationToken cancellationToken = default)
        {
            // StartNow makes the first run happen at once. Later runs follow scheduleConfig, and
            // DisallowConcurrentExecution keeps runs from overlapping.
            return scheduler.ScheduleJob(
                JobBuilder.Create<WorkflowEventSystemSyncJob>()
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
