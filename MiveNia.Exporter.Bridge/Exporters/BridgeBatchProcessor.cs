/*
 * Turns the Business Central result for a batch into the list of entities that succeeded, and logs
 * and records each failure. The upsert path and the post path each call the client once for the
 * whole batch, then share CollectSucceededAsync. That method handles two levels of failure: the
 * whole call failing, or single items failing inside a call that succeeded. Every failure becomes
 * one ErrorLog row tagged with the entity type name and the integration id, and the rows are saved
 * one at a time, in order.
 */
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.Bridge.Clients;
using MiveNia.Exporter.Bridge.Models;
using MiveNia.Exporter.Core;
using MiveNia.Exporter.Core.ErrorLogs.Models;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Utilities;

namespace MiveNia.Exporter.Bridge.Exporters
{
    /// <summary>
    /// Sends one batch to Business Central, writes each failed item to the error log and returns
    /// the items that succeeded.
    /// </summary>
    public class BridgeBatchProcessor<TEntity> : IBridgeBatchProcessor<TEntity>
        where TEntity : BusinessCentralEntity
    {
        private readonly ILogger<BridgeBatchProcessor<TEntity>> _logger;
        private readonly IBusinessCentralClient _client;
        private readonly IRepository<ErrorLog> _errorLogRepository;
        private readonly IDateTimeOffsetProvider _dateTimeOffsetProvider;

        public BridgeBatchProcessor(
            ILogger<BridgeBatchProcessor<TEntity>> logger,
            IBusinessCentralClient client,
            IRepository<ErrorLog> errorLogRepository,
            IDateTimeOffsetProvider dateTimeOffsetProvider)
        {
            _logger = logger;
            _client = client;
            _errorLogRepository = errorLogRepository;
            _dateTimeOffsetProvider = dateTimeOffsetProvider;
        }

        /// <summary>
        /// Upserts the batch; returns the entities as Business Central echoed them, so they carry
        /// their Business Central ids.
        /// </summary>
        public async Task<List<TEntity>> ExportBatchAsync(List<TEntity> batch, CancellationToken cancellationToken = default)
        {
            var result = await _client.BatchUpsertAsync(batch, cancellationToken).ConfigureAwait(false);

            return await CollectSucceededAsync(batch, result, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts the batch with Microsoft.NAV.process; returns the entities whose post succeeded.
        /// </summary>
        public async Task<List<TEntity>> PostBatchAsync(List<TEntity> batch, CancellationToken cancellationToken = default)
        {
            var result = await _client.BatchPostTransactionAsync(batch, cancellationToken).ConfigureAwait(false);

            return await CollectSucceededAsync(batch, result, cancellationToken).ConfigureAwait(false);
        }

        private async Task<List<TEntity>> CollectSucceededAsync(List<TEntity> batch, OperationResult<List<OperationResult<TEntity>>> result, CancellationToken cancellationToken)
        {
            // A failed batch call fails every item in it.
            if (!result.Succeeded)
            {
                // The error log rows are built from the request's entities, because a failed call
                // gives no per-item results.
                _logger.LogError(result.Ex, $"{typeof(TEntity).Name} batch failed: {result.Message}");

                foreach (var entity in batch)
                {
                    await WriteErrorLogAsync(entity, result.Message, cancellationToken).ConfigureAwait(false);
                }

                // An empty list tells the caller there is nothing to save, and BridgeExporter then
                // skips its bulk save.
                return new List<TEntity>();
            }

            var succeeded = new List<TEntity>();
            foreach (var item in result.Result)
            {
                if (item.Succeeded)
                {
                    // The entity taken is the one the client returned, not the one from the
                    // request, so any id that Business Central assigned is kept.
                    succeeded.Add(item.Result);
                    continue;
                }

                // item.Result can be null on a failed item, so both this log line and the error
                // log allow for a missing entity.
                _logger.LogWarning($"{typeof(TEntity).Name} {item.Result?.InternalId} failed: {item.Message}");
                await WriteErrorLogAsync(item.Result, item.Message, cancellationToken).ConfigureAwait(false);
            }

            return succeeded;
        }

        private Task WriteErrorLogAsync(TEntity entity, string message, CancellationToken cancellationToken)
        {
            // ExternalId stays null when there is no entity or its Business_Central_Id is still
            // Guid.Empty, as for a record that was never created remotely; otherwise it holds the
            // GUID's string form. InternalId is also null when there is no entity.
            return _errorLogRepository.SaveAsync(new ErrorLog
            {
                Description = message,
                Timestamp = _dateTimeOffsetProvider.UtcNow,
                InternalId = entity?.InternalId,
                ExternalId = entity == null || entity.Business_Central_Id == Guid.Empty ? null : entity.Business_Central_Id.ToString(),
                EntityType = typeof(TEntity).Name,
                Integration = Integration.Id,
            }, cancellationToken: cancellationToken);
        }
    }
}
