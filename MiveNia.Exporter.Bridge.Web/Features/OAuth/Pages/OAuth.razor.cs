using System.Text.Json;
using System.Web;
using Blazored.LocalStorage;
using Fluxor;
using Fluxor.Blazor.Web.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using MiveNia.Exporter.Bridge.Web.Features.OAuth.Clients;
using MiveNia.Exporter.Bridge.Web.Features.OAuth.Models;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
using MiveNia.Exporter.Web.Core.Utilities;

namespace MiveNia.Exporter.Bridge.Web.Features.OAuth.Pages;

/// <summary>
/// The redirect target of the Business Central sign-in, opened in its own tab. It completes the
/// sign-in on the service with the code from the query, posts the result to the settings tab over
/// the broadcast channel and closes itself. It has no Bridge layout, so it renders without the
/// "bridge" policy.
/// </summary>
[Route("/bridge/oauth")]
public class OAuth : FluxorComponent
{
    [Inject] NavigationManager NavigationManager { get; set; }
    [Inject] ILocalStorageService LocalStorageService { get; set; }
    [Inject] IOAuthClient OAuthClient { get; set; }
    [Inject] IBroadcastChannelService BroadcastChannelService { get; set; }
    [Inject] IBrowserTabService TabService { get; set; }
    [Inject] IState<CompanySelectionState> CompanySelectionState { get; set; }

    bool _started;
    string _message = "Completing Business Central sign-in...";

    /// <summary>
    /// The service call needs the selected company, which a fresh tab knows only once the company
    /// list has loaded; the state change re-renders this page, so the check runs again then. An
    /// error from the sign-in needs no call and is reported at once.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        var query = HttpUtility.ParseQueryString(NavigationManager.ToAbsoluteUri(NavigationManager.Uri).Query);
        var code = query["code"];
        var error = query["error"];

        if (_started || (string.IsNullOrWhiteSpace(error) && string.IsNullOrWhiteSpace(CompanySelectionState.Value.SelectedCompanyName)))
        {
            return;
        }

        _started = true;
        OAuthResult result;
        if (!string.IsNullOrWhiteSpace(error) || string.IsNullOrWhiteSpace(code))
        {
            result = new OAuthResult { Succeeded = false, Message = query["error_description"] ?? error ?? "No authorization code was returned." };
        }
        else
        {
            try
            {
                var redirectUrl = await LocalStorageService.GetItemAsync<string>("BridgeOAuthRedirectUrl").ConfigureAwait(false);
                var codeVerifier = await LocalStorageService.GetItemAsync<string>("BridgeOAuthCodeVerifier").ConfigureAwait(false);

                result = await OAuthClient.ProcessBusinessCentralOAuthLoginAsync(code, redirectUrl, codeVerifier).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                result = new OAuthResult { Succeeded = false, Message = "Business Central sign-in failed: " + ex.Message, Ex = ex };
            }
        }

        _message = result.Message;
        await InvokeAsync(StateHasChanged).ConfigureAwait(false);

        await BroadcastChannelService.BroadcastMessageAsync("BusinessCentralOAuthLoginComplete", JsonSerializer.Serialize(result)).ConfigureAwait(false);
        await TabService.CloseTabAsync().ConfigureAwait(false);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddAttribute(1, "Class", "ma-4");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(3, _message)));
        builder.CloseComponent();
    }
}
