/*
 * Each method makes a single JS interop call on the injected runtime. The Uri overload passes its
 * absolute form on to the string overload.
 */
using Microsoft.JSInterop;

namespace MiveNia.Exporter.Web.Core.Utilities;

/// <summary>
/// Opens and closes browser tabs through the browser's window.open and window.close.
/// </summary>
public class BrowserTabService : IBrowserTabService
{
    private readonly IJSRuntime _jsRuntime;

    public BrowserTabService(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    public Task OpenTabAsync(Uri uri) => OpenTabAsync(uri.AbsoluteUri);

    public async Task OpenTabAsync(string url)
    {
        // The "_blank" target makes the browser open the URL in a new tab or window instead of
        // replacing the current page.
        await _jsRuntime.InvokeVoidAsync("open", url, "_blank").ConfigureAwait(false);
    }

    public async Task CloseTabAsync()
    {
        await _jsRuntime.InvokeVoidAsync("close").ConfigureAwait(false);
    }
}
