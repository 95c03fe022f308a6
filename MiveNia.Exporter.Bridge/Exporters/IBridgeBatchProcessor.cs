/*
 * Declares two asynchronous, cancellable batch operations for one entity type: exporting a list
 * and posting a list, each returning a list.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Bridge.Exporters;

public interface IBridgeBatchProcessor<TEntity>
{
    Task<List<TEntity>> ExportBatchAsync(List<TEntity> batch, CancellationToken cancellationToken = default);
    Task<List<TEntity>> PostBatchAsync(List<TEntity> batch, CancellationToken cancellationToken = default);
}
