/*
 * Implements ISparkleService over a SparkleUpdater and a file download client. The appcast URL and
 * update check pass straight through to the updater, while installer download saves the file to
 * the temp folder and checks its signature under a retry policy. Running the installer starts the
 * downloaded file through the shell.
 */
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;
using Polly;
using Polly.Retry;
using MiveNia.Exporter.Core.Http;
using System.Diagnostics;

namespace MiveNia.Exporter.Core.AutoUpdate
{
    public class SparkleService : ISparkleService
    {
        private readonly FileHttpClient _httpClient;
        private readonly SparkleUpdater _sparkle;
        private readonly AsyncRetryPolicy<ValidationResult> _retry;

        public SparkleService(FileHttpClient httpClient, SparkleUpdater sparkle)
        {
            _httpClient = httpClient;
            _sparkle = sparkle;
            // Retries only when the signature check returns Unchecked, up to 3 more times, so a
            // download is attempted at most 4 times; exceptions are not handled by this policy and
            // propagate to the caller.
            _retry = Policy.HandleResult<ValidationResult>(ValidationResult.Unchecked)
                .RetryAsync(retryCount: 3);
        }

        public string AppCastUrl { get => _sparkle.AppCastUrl; set => _sparkle.AppCastUrl = value; }

        public Task<UpdateInfo> CheckForUpdates() => _sparkle.CheckForUpdatesQuietly(false);

        public async Task<(ValidationResult, string)> DownloadInstaller(AppCastItem appCastItem, CancellationToken cancellationToken = default)
        {
            var uri = new Uri(appCastItem.DownloadLink);
            // Path.Join keeps the temp folder even though LocalPath begins with a slash, unlike
            // Path.Combine; a link ending in /files/setup.exe lands under the temp folder at
            // files/setup.exe.
            string path = Path.Join(Path.GetTempPath(), uri.LocalPath);

            var result = await _retry.ExecuteAsync(async () =>
            {
                await _httpClient.DownloadFile(uri, path, cancellationToken).ConfigureAwait(false);
                // The file is verified after every download attempt, so each retry re-downloads
                // and rechecks.
                return _sparkle.SignatureVerifier.VerifySignatureOfFile(appCastItem.DownloadSignature, path);
            }).ConfigureAwait(false);

            return (result, path);
        }

        public void RunInstaller(string path)
        {
            // Disposing the Process only releases its handle; the method does not wait for the
            // installer, which keeps running.
            using var process = new Process();
            process.StartInfo.FileName = path;
            process.StartInfo.Arguments = "/quiet";
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
        }
    }
}
