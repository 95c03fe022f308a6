// A stand-in for NetSparkleUpdater's enums (the package is not served).
namespace NetSparkleUpdater.Enums
{
    /// <summary>
    /// Outcome of an update check.
    /// </summary>
    public enum UpdateStatus
    {
        UpdateAvailable,
        UpdateNotAvailable,
        UserSkipped,
        CouldNotDetermine,
    }

    /// <summary>
    /// Outcome of a signature check.
    /// </summary>
    public enum ValidationResult
    {
        Invalid,
        Valid,
        Unchecked,
    }

    /// <summary>
    /// Which downloads need a valid signature.
    /// </summary>
    public enum SecurityMode
    {
        Unsafe,
        UseIfPossible,
        Strict,
        OnlyVerifySoftwareDownloads,
    }
}
