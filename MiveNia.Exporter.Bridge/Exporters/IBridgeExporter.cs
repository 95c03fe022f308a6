using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Bridge.Exporters;

/// <summary>
/// Exports one entity type of the current company to Business Central.
/// </summary>
public interface IBridgeExporter<TEntity>
{
    Task ExportAsync(CancellationToken cancellationToken = default);
}
