/*
 * A scheduled job that runs the self-update check by handing the job's cancellation token to
 * AutoUpdater, which checks, downloads, verifies and launches an installer.
 */
using Microsoft.Extensions.Logging;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;
using Quartz;
using MiveNia.Exporter.Core.OAuth;
using MiveNia.Exporter.Core.Quartz;

namespace MiveNia.Exporter.Core.AutoUpdate
{
    /// <summary>
    /// Quartz does not start this job again while a previous run of it is still executing, so two
    /// update downloads cannot overlap.
    /// </summary>
    [DisallowConcurrentExecution]
    public class AutoUpdateJob : BaseJob
    {
        private readonly ILogger<AutoUpdateJob> _logger;
        private readonly AutoUpdater _autoUpdater;

        public AutoUpdateJob(ILogger<AutoUpdateJob> logger, AutoUpdater autoUpdater) : base(logger)
        {
            _logger = logger;
            _autoUpdater = autoUpdater;
        }

        public override async Task Execute(CancellationToken cancellationToken = default)
        {
            await _autoUpdater.DownloadAndInstallUpdate(cancellationToken).ConfigureAwait(false);
        }
    }
}
