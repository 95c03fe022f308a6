/*
 * The update operations AutoUpdater needs, kept behind an interface so the updater can be tested
 * without network or process calls.
 */
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;

namespace MiveNia.Exporter.Core.AutoUpdate
{
    public interface ISparkleService
    {
        string AppCastUrl { get; set; }
        Task<UpdateInfo> CheckForUpdates();
        /// <summary>
        /// Returns the signature check result together with the local path the installer was
        /// written to.
        /// </summary>
        Task<(ValidationResult, string)> DownloadInstaller(AppCastItem appCastItem, CancellationToken cancellationToken = default);
        void RunInstaller(string path);
    }
}
