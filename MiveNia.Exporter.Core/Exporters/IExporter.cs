/*
 * Export contracts keyed by a database type parameter, with or without a caller-supplied argument
 * object.
 */
namespace MiveNia.Exporter.Core.Exporters
{
    public interface IExporterWithArgs<TArgs, TDb>
    {
        Task ExportAsync(TArgs args, CancellationToken cancellationToken = default);
    }

    public interface IExporter<TDb>
    {
        Task ExportAsync(CancellationToken cancellationToken = default);
    }
}
