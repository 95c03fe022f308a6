/*
 * Streams records of one entity type that have not been exported yet, attaches their lines, and
 * sends them through the batch processor in groups of the configured batch size. Only rows with no
 * Business_Central_Id and a filter-date column on or after the configured start date are read.
 * Each full batch, and then any remainder, is exported; the exported items are posted, and the
 * posted items are bulk-saved back, so only records that come through both steps are written.
 * Cancellation goes on to the caller, while any other exception is logged and swallowed, and
 * batches saved before the failure stay saved.
 */
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.Bridge.Exporters.Lines;
using MiveNia.Exporter.Bridge.Models;
using MiveNia.Exporter.Bridge.Models.Attributes;
using MiveNia.Exporter.Bridge.Repositories;
using MiveNia.Exporter.Core.Sql;
using System.Diagnostics;

namespace MiveNia.Exporter.Bridge.Exporters
{
    public class BridgeTransactionExporter<TEntity> : IBridgeExporter<TEntity>
        where TEntity : BusinessCentralEntity
    {
        private readonly ILogger<BridgeExporter<TEntity>> _logger;
        private readonly IEntityMapRepository<TEntity> _repository;
        private readonly IBridgeContext _integrationContext;

        private readonly ITransactionLineLoader<TEntity> _lineLoader;
        private readonly IBridgeBatchProcessor<TEntity> _batchProcessor;

        public BridgeTransactionExporter(
            ILogger<BridgeExporter<TEntity>> logger, 
            IEntityMapRepository<TEntity> repository, 
            IBridgeContext integrationContext,
            ITransactionLineLoader<TEntity> lineLoader,
            IBridgeBatchProcessor<TEntity> batchProcessor)
        {
            _logger = logger;
            _repository = repository;
            _integrationContext = integrationContext;
            
            _lineLoader = lineLoader;
            _batchProcessor = batchProcessor;
        }

        private static string EntityTypeName => typeof(TEntity).Name;

        public async Task ExportAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                _logger.LogInformation("Starting " + EntityTypeName + " Export...");

                var stopWatch = new Stopwatch();
                stopWatch.Start();

                var batch = new List<TEntity>();

                // A batch size of zero or less makes the count check below true after every add,
                // so each entity is then exported on its own.
                var batchSize = _integrationContext.IntegrationOptions.BatchSize;

                // Resolved per TEntity, so each entity type filters on its own date column.
                var filterDateColumnName = FilterDateAttribute.GetFilterDateColumnName<TEntity>();

                var sqlWhere = new SqlWhere(new SqlWhere("Business_Central_Id"), "IS NULL", new SqlWhere());

                sqlWhere.And(filterDateColumnName, ">=", _integrationContext.IntegrationOptions.StartDate);

                await foreach (var entity in _repository.ReadAsAsyncEnumerableAsync(sqlWhere, cancellationToken: cancellationToken).ConfigureAwait(false))
                {
                    await _lineLoader.LoadAllLinesAsync(entity, cancellationToken).ConfigureAwait(false);

                    batch.Add(entity);

                    if (batch.Count >= batchSize)
                    {
                        await ExportBatchAsync(batch, cancellationToken).ConfigureAwait(false);

                        // Cleared only after the awaited export returns, because the processor
                        // receives this same list instance.
                        batch.Clear();
                    }
                }

                if (batch.Count > 0)
                {
                    await ExportBatchAsync(batch, cancellationToken).ConfigureAwait(false);
                }

                stopWatch.Stop();

                _logger.LogInformation($"Finished {EntityTypeName} Export in {stopWatch.Elapsed}.");
            }
            catch (OperationCanceledException)
            {
                // Rethrown so that cancellation reaches the caller instead of being logged as a
                // failure by the handler below.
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

            // An empty export result leaves nothing to post, so the batch ends here without
            // touching the repository.
            if (exportResult.Count == 0)
            {
                return;
            }

            var postResult = await _batchProcessor.PostBatchAsync(exportResult, cancellationToken).ConfigureAwait(false);

            if (postResult.Count == 0)
            {
                return;
            }

            // Only the items returned by the post step are saved; entities left out by export or
            // post are not written here.
            await _repository.BulkSaveAsync(postResult, cancellationToken: cancellationToken).ConfigureAwait(false);
        }
    }
}
