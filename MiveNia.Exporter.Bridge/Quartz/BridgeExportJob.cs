/*
 * Quartz jobs that run one or two bridge exporters. DisallowConcurrentExecution keeps Quartz from
 * starting a job again while an earlier run of the same job is still going.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Quartz;
using MiveNia.Exporter.Bridge.Exporters;
using MiveNia.Exporter.Core.Quartz;

namespace MiveNia.Exporter.Bridge.Quartz;

[DisallowConcurrentExecution]
public class BridgeExportJob<TEntity> : BaseJob
{
	private readonly IBridgeExporter<TEntity> _exporter;

	public BridgeExportJob(ILogger<BridgeExportJob<TEntity>> logger, IBridgeExporter<TEntity> exporter) :
		base(logger)
	{
		_exporter = exporter;
	}

	public override async Task Execute(CancellationToken cancellationToken = default)
	{
		await _exporter.ExportAsync(cancellationToken).ConfigureAwait(false);
	}
}

[DisallowConcurrentExecution]
public class BridgeExportJob<TEntity1, TEntity2> : BaseJob
{
	private readonly IBridgeExporter<TEntity1> _exporter1;
	private readonly IBridgeExporter<TEntity2> _exporter2;

	public BridgeExportJob(ILogger<BridgeExportJob<TEntity1, TEntity2>> logger,
		IBridgeExporter<TEntity1> exporter1, IBridgeExporter<TEntity2> exporter2) :
		base(logger)
	{
		_exporter1 = exporter1;
		_exporter2 = exporter2;
	}

	/// <summary>
	/// The second exporter starts only after the first finishes. If the first throws, the second
	/// does not run in that execution; for example, addresses wait on customers.
	/// </summary>
	public override async Task Execute(CancellationToken cancellationToken = default)
	{
		await _exporter1.ExportAsync(cancellationToken).ConfigureAwait(false);
		await _exporter2.ExportAsync(cancellationToken).ConfigureAwait(false);
	}
}
