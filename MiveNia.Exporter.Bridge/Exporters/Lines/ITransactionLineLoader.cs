/*
 * Declares one asynchronous, cancellable operation that loads lines for a given entity.
 */
namespace MiveNia.Exporter.Bridge.Exporters.Lines;

using System.Threading;
using System.Threading.Tasks;

public interface ITransactionLineLoader<TEntity>
{
    Task LoadAllLinesAsync(TEntity entity, CancellationToken cancellationToken = default);
}
