/*
 * Drives one update pass through ISparkleService: check the appcast, take the first listed update,
 * download and verify the installer, then launch it. Each step that fails to yield an available
 * update or a Valid signature logs and returns early, so the installer runs only after both checks
 * pass. NetSparkleLogger routes the update library's own messages into Microsoft logging.
 */
using Microsoft.Extensions.Logging;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;
using MiveNia.Exporter.Core.Http;

namespace MiveNia.Exporter.Core.AutoUpdate
{
    public class AutoUpdater
    {
        private readonly ILogger<AutoUpdater> _logger;
        private readonly ISparkleService _sparkleService;

        public AutoUpdater(ILogger<AutoUpdater> logger, ISparkleService sparkleService)
        {
            _logger = logger;
            _sparkleService = sparkleService;
        }

        public async Task DownloadAndInstallUpdate(CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Checking for updates...");

            var updateInfo = await _sparkleService.CheckForUpdates().ConfigureAwait(false);

            // Any status other than UpdateAvailable ends the pass here, so the later steps never
            // see an update-less result.
            if (updateInfo.Status != UpdateStatus.UpdateAvailable)
            {
                _logger.LogInformation("No updates available.");
                return;
            }

            var update = updateInfo.Updates[0];
            _logger.LogInformation($"Update available: {update.Version}. Installed version: {update.AppVersionInstalled}");

            var (validationResult, installerPath) = await _sparkleService.DownloadInstaller(update, cancellationToken).ConfigureAwait(false);
            // Every result except Valid, including one still Unchecked after the service's
            // retries, stops the pass before anything is executed.
            if (validationResult != ValidationResult.Valid)
            {
                _logger.LogInformation("Unable to validate installer download.");
                return;
            }

            _logger.LogInformation($"Starting update...");
            _sparkleService.RunInstaller(installerPath);
        }
    }

    /// <summary>
    /// Adapts the update library's logger interface to Microsoft logging; every library message is
    /// written at Information level, with the message used as the template for the arguments.
    /// </summary>
    public class NetSparkleLogger<T> : NetSparkleUpdater.Interfaces.ILogger
    {
        private readonly Microsoft.Extensions.Logging.ILogger<T> _logger;


        public NetSparkleLogger(Microsoft.Extensions.Logging.ILogger<T> logger)
        {
            _logger = logger;
        }

        public void PrintMessage(string message, params object[] arguments)
        {
            _logger.LogInformation(message, arguments);
        }
    }
}
