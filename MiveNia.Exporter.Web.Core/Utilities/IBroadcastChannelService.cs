namespace MiveNia.Exporter.Web.Core.Utilities;

/// <summary>
/// An interface for a service that provides broadcast channel communication across browser instances. 
/// </summary>
public interface IBroadcastChannelService
{
    /// <summary>
    /// Sets up a callback to be invoked when a message is received on a channel.
    /// </summary>
    /// <param name="channel">The channel to monitor for messages.</param>
    /// <param name="messageReceivedCallback">The callback to be invoked when a message is received.</param>
    public Task SetupMessageReceivedCallbackAsync(string channel, Func<string, Task<bool>> messageReceivedCallback);

    /// <summary>
    /// Broadcasts a message to all browser instances.
    /// </summary>
    /// <param name="channel">The channel to broadcast the message on.</param>
    /// <param name="message">The message to broadcast.</param>
    public Task BroadcastMessageAsync(string channel, string message);
}
