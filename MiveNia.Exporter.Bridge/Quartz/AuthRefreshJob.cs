/*
 * Scheduled job that reruns the initializer's authentication refresh for the company named by the
 * bridge context.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.Quartz;

namespace MiveNia.Exporter.Bridge.Quartz;

public class AuthRefreshJob : BaseJob
{
	private readonly IBridgeContext _context;
	private readonly IBridgeInitializer _initializer;

	public AuthRefreshJob(ILogger<AuthRefreshJob> logger, IBridgeInitializer initializer,
		IBridgeContext context) : base(logger)
	{
		_context = context;
		_initializer = initializer;
	}

	public override async Task Execute(CancellationToken cancellationToken = default)
	{
		// The job's cancellation token is passed through, so cancelling the job can stop the
		// refresh.
		await _initializer.RefreshAuthenticationAsync(_context.CompanyName, cancellationToken).ConfigureAwait(false);
	}
}
