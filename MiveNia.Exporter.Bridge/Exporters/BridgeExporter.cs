/*
 * Streams every record of one entity type from the entity map repository and sends the records to
 * Business Central in batches of IntegrationOptions.BatchSize. Each batch goes through the batch
 * processor's upsert, and only the entities it reports as succeeded are bulk-saved back to the
 * repository. Any error other than cancellation is logged and ends the run for this entity type
 * without reaching the caller.
 */
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.Bridge.Models;
using MiveNia.Exporter.Bridge.Repositories;
using System.Diagnostics;

namespace MiveNia.Exporter.Bridge.Exporters
{
    /// <summary>
    /// Exports card entities (customers, vendors and their addresses): every record is upserted in
    /// batches of the configured size, and the records Business Central accepted are saved to the
    /// entity map with their Business Central ids.
    /// </summary>
    public class BridgeExporter<TEntity> : IBridgeExporter<TEntity>
        where TEntity : BusinessCentralEntity
    {
        private readonly ILogger<BridgeExporter<TEntity>> _logger;
        private readonly IEntityMapRepository<TEntity> _repository;
        private readonly IBridgeContext _integrationContext;
        private readonly IBridgeBatchProcessor<TEntity> _batchProcessor;

        public BridgeExporter(
            ILogger<BridgeExporter<TEntity>> logger,
            IEntityMapRepository<TEntity> repository,
            IBridgeContext integrationContext,
            IBridgeBatchProcessor<TEntity> batchProcessor)
        {
            _logger = logger;
            _repository = repository;
            _integrationContext = integrationContext;
            _batchProcessor = batchProcessor;
        }

        private static string EntityTypeName => typeof(TEntity).Name;

        public async Task ExportAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                _logger.LogInformation("Starting " + EntityTypeName + " Export...");

                var stopWatch = Stopwatch.StartNew();
                // The batch size is read once per run, and the check is >=, so a size of 1 or less
                // sends each record on its own.
                var batchSize = _integrationContext.IntegrationOptions.BatchSize;
                var batch = new List<TEntity>();

                await foreach (var entity in _repository.ReadAllAsync(cancellationToken: cancellationToken).ConfigureAwait(false))
                {
                    batch.Add(entity);

                    if (batch.Count >= batchSize)
                    {
                        await ExportBatchAsync(batch, cancellationToken).ConfigureAwait(false);
                        batch.Clear();
                    }
                }

                // This sends whatever is left below the batch size: with 250 records and a size of
                // 100, the loop sends two batches of 100 and this call sends the last 50.
                if (batch.Count > 0)
                {
                    await ExportBatchAsync(batch, cancellationToken).ConfigureAwait(false);
                }

                _logger.LogInformation($"Finished {EntityTypeName} Export in {stopWatch.Elapsed}.");
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown ahead of the general catch, so a cancelled run stops
                // its caller instead of being logged as a failure.
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{EntityTypeName} Export threw an exception.");
            }
        }

        private async Task ExportBatchAsync(List<TEntity> batch, CancellationToken cancellationToken = default)
        {
            var exportResult = await _batchProcessor.ExportBatchAsync(batch, cancellationToken).ConfigureAwait(false);

            // When nothing succeeded there is nothing to save, so the repository is not called.
            if (exportResult.Count == 0)
            {
                return;
            }

            await _repository.BulkSaveAsync(exportResult, cancellationToken: cancellationToken).ConfigureAwait(false);
        }
    }
}
