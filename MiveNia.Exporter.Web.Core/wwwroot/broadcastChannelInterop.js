// Browser BroadcastChannel interop called by BroadcastChannelService.
window.broadcastChannelInterop = {
    // Calls the .NET object for each message; a true answer means the message was handled and the
    // subscription ends.
    SubscribeToMessageBroadcasts: function (channel, dotNetObject) {
        const broadcastChannel = new BroadcastChannel(channel);
        broadcastChannel.onmessage = async function (event) {
            const handled = await dotNetObject.invokeMethodAsync('OnMessageReceivedAsync', event.data);
            if (handled) {
                broadcastChannel.close();
                dotNetObject.dispose();
            }
        };
    },
    BroadcastMessage: function (channel, message) {
        const broadcastChannel = new BroadcastChannel(channel);
        broadcastChannel.postMessage(message);
        broadcastChannel.close();
    }
};
