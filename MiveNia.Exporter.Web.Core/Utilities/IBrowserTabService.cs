namespace MiveNia.Exporter.Web.Core.Utilities;

/// <summary>
/// An interface for a service for managing browser tabs.
/// </summary>
public interface IBrowserTabService
{
    /// <summary>
    /// Opens a new browser tab to the given URI.
    /// </summary>
    /// <param name="uri">The URI.</param>
    public Task OpenTabAsync(Uri uri);

    /// <summary>
    /// Opens a new browser tab to the given URI.
    /// </summary>
    /// <param name="url">The URI.</param>
    public Task OpenTabAsync(string url);

    /// <summary>
    /// Closes the current browser tab.
    /// </summary>
    public Task CloseTabAsync();
}
