// A stand-in for NetSparkleUpdater's SparkleUpdater, AppCastItem and UpdateInfo (the package is not served).
using System.Reflection;
using System.Xml.Linq;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater
{
    /// <summary>
    /// One update offered by the appcast.
    /// </summary>
    public class AppCastItem
    {
        public string Version { get; set; }
        public string AppVersionInstalled { get; set; }
        public string DownloadLink { get; set; }
        public string DownloadSignature { get; set; }
    }

    /// <summary>
    /// Result of an update check: its status and the newer items, newest first.
    /// </summary>
    public class UpdateInfo
    {
        public UpdateInfo(UpdateStatus status, List<AppCastItem> updates = null)
        {
            Status = status;
            Updates = updates ?? new List<AppCastItem>();
        }

        public UpdateStatus Status { get; set; }
        public List<AppCastItem> Updates { get; set; }
    }

    /// <summary>
    /// Reads a Sparkle appcast and reports the items newer than the running application.
    /// </summary>
    public class SparkleUpdater
    {
        private static readonly XNamespace SparkleNamespace = "http://www.andymatuschak.org/xml-namespaces/sparkle";

        public SparkleUpdater(string appcastUrl, ISignatureVerifier signatureVerifier)
        {
            AppCastUrl = appcastUrl;
            SignatureVerifier = signatureVerifier;
        }

        public string AppCastUrl { get; set; }
        public ILogger LogWriter { get; set; }
        public ISignatureVerifier SignatureVerifier { get; set; }

        /// <summary>
        /// This stub ignores ignoreSkippedVersions and never calls SignatureVerifier, so it never
        /// returns UserSkipped and it never checks the appcast's signature. The library's
        /// SparkleUpdater checks the appcast through its signature verifier, according to the
        /// verifier's SecurityMode, and can report skipped versions.
        /// </summary>
        public async Task<UpdateInfo> CheckForUpdatesQuietly(bool ignoreSkippedVersions = false)
        {
            var installed = (Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(0, 0)).ToString();
            string xml;
            try
            {
                using var client = new HttpClient();
                xml = await client.GetStringAsync(AppCastUrl).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                LogWriter?.PrintMessage("Unable to read the appcast {0}: {1}", AppCastUrl, ex.Message);
                return new UpdateInfo(UpdateStatus.CouldNotDetermine);
            }

            List<AppCastItem> items;
            try
            {
                items = XDocument.Parse(xml).Descendants("item")
                    .Select(item => item.Element("enclosure"))
                    .Where(enclosure => enclosure != null)
                    .Select(enclosure => new AppCastItem
                    {
                        Version = (string)enclosure.Attribute(SparkleNamespace + "version"),
                        DownloadLink = (string)enclosure.Attribute("url"),
                        DownloadSignature = (string)enclosure.Attribute(SparkleNamespace + "edSignature") ?? (string)enclosure.Attribute(SparkleNamespace + "signature"),
                        AppVersionInstalled = installed,
                    })
                    .Where(z => Version.TryParse(z.Version, out var v) && v > Version.Parse(installed))
                    .OrderByDescending(z => Version.Parse(z.Version))
                    .ToList();
            }
            catch (Exception ex)
            {
                LogWriter?.PrintMessage("Unable to parse the appcast {0}: {1}", AppCastUrl, ex.Message);
                return new UpdateInfo(UpdateStatus.CouldNotDetermine);
            }

            return items.Count > 0
                ? new UpdateInfo(UpdateStatus.UpdateAvailable, items)
                : new UpdateInfo(UpdateStatus.UpdateNotAvailable);
        }
    }
}
