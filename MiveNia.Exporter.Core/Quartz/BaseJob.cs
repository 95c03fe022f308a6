/*
 * Adapts the Quartz job entry point to an abstract token-based Execute that subclasses implement,
 * passing on the scheduler's cancellation token.
 */
using Microsoft.Extensions.Logging;
using Quartz;
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.Quartz
{
    public abstract class BaseJob : IJob
    {
        private readonly ILogger<BaseJob> _logger;

        protected BaseJob(ILogger<BaseJob> logger)
        {
            _logger = logger;
        }

        public abstract Task Execute(CancellationToken cancellationToken = default);

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                // A CancellationToken argument selects the abstract overload, not this method.
                await Execute(context.CancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (System.Exception ex) when (ex is not System.OperationCanceledException)
            {
                // Cancellation exceptions pass through unchanged; any other failure is wrapped so
                // Quartz does not refire the job immediately.
                throw new JobExecutionException(ex, refireImmediately: false);
            }
        }
    }
}
