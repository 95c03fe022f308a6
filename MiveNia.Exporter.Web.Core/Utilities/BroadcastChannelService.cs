using Microsoft.JSInterop;

using System;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Web.Core.Utilities;

/// <summary>
/// Provides opportunity to leverage browser broadcast channel from Blazor components, requires additional JavaScript code also provided in this project to be fully operational.
/// </summary>
public class BroadcastChannelService : IBroadcastChannelService
{
    /// <summary>
    /// Object handed to JavaScript, whose script calls OnMessageReceivedAsync when a channel
    /// message arrives.
    /// </summary>
    private class InteropObject
    {
        private readonly Func<string, Task<bool>> _messageReceivedCallback;

        public InteropObject(Func<string, Task<bool>> messageReceivedCallback)
        {
            _messageReceivedCallback = messageReceivedCallback;
        }

        [JSInvokable]
        public async Task<bool> OnMessageReceivedAsync(string message)
        {
            // The callback's result goes back to the script as the return value.
            return await (_messageReceivedCallback?.Invoke(message)).ConfigureAwait(false);
        }
    }

    private readonly IJSRuntime _jsRuntime;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="jsRuntime"></param>
    public BroadcastChannelService(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    /// <summary>
    /// Attaches a callback to the channel, any messages received on the channel will execute the callback.
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="messageReceivedCallback"></param>
    /// <returns></returns>
    public async Task SetupMessageReceivedCallbackAsync(string channel, Func<string, Task<bool>> messageReceivedCallback)
    {
        // Each call creates a new reference and never disposes it, so the callback stays reachable
        // from JavaScript for the page's lifetime. Calling this twice for the same channel
        // subscribes twice.
        var interopObject = DotNetObjectReference.Create(new InteropObject(messageReceivedCallback));
        await _jsRuntime.InvokeVoidAsync("broadcastChannelInterop.SubscribeToMessageBroadcasts", channel, interopObject).ConfigureAwait(false);
    }

    /// <summary>
    /// Posts a message to the channel, it's received on other open browser tabs/windows with a connection to the channel.
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="message"></param>
    /// <returns></returns>
    public async Task BroadcastMessageAsync(string channel, string message)
    {
        // Per the browser BroadcastChannel behavior, the sending tab does not receive its own
        // message.
        await _jsRuntime.InvokeVoidAsync("broadcastChannelInterop.BroadcastMessage", channel, message).ConfigureAwait(false);
    }
}
