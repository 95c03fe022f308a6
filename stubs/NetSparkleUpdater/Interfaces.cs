// A stand-in for NetSparkleUpdater's interfaces (the package is not served).
using NetSparkleUpdater.Enums;

namespace NetSparkleUpdater.Interfaces
{
    /// <summary>
    /// Receives the updater's log messages.
    /// </summary>
    public interface ILogger
    {
        void PrintMessage(string message, params object[] arguments);
    }

    /// <summary>
    /// Checks the signature of a downloaded file or of the appcast.
    /// </summary>
    public interface ISignatureVerifier
    {
        ValidationResult VerifySignatureOfFile(string signature, string binaryPath);
    }
}
