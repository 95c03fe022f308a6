/*
 * Base for Quartz jobs with typed arguments: the Quartz entry point reads the job's JSON args and
 * calls the abstract typed Execute with the trigger's cancellation token.
 */
using Microsoft.Extensions.Logging;
using Quartz;

namespace MiveNia.Exporter.Core.Quartz
{
    public abstract class BaseJob<TArgs> : IJob
    {
        private readonly ILogger<BaseJob<TArgs>> _logger;

        public abstract Task Execute(TArgs args, CancellationToken cancellationToken = default);

        protected BaseJob(ILogger<BaseJob<TArgs>> logger)
        {
            _logger = logger;
        }

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                var args = context.GetArgs<TArgs>();
                await Execute(args, context.CancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // Cancellation passes through unwrapped; any other error is wrapped with
                // refireImmediately false, so Quartz does not rerun the job at once.
                throw new JobExecutionException(ex, refireImmediately: false);
            }
        }
    }
}
