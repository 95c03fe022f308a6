/*
 * Fluxor effects that carry out the side work of the Bridge settings feature: loading and saving
 * settings through the settings client, showing snackbar messages, reloading settings when a
 * company is picked, and starting a Business Central sign-in in a new browser tab. Each client
 * call reports back by dispatching a success or failure action instead of throwing, and other
 * effects here react to those actions. A save whose result has no access token leads straight into
 * the sign-in effect. A finished sign-in that arrives over a broadcast channel dispatches a
 * companies reload. The only mutable state held here is the flag that records whether the sign-in
 * channel callback is registered.
 */
using Blazored.LocalStorage;
using Fluxor;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using MudBlazor;
using MiveNia.Exporter.Bridge.Web.Features.Settings.Clients;
using MiveNia.Exporter.Bridge.Web.Features.Settings.Models;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
using MiveNia.Exporter.Web.Core.Utilities;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Linq;
using MiveNia.Exporter.Bridge.Web.Features.OAuth.Models;

namespace MiveNia.Exporter.Bridge.Web.Features.Settings.Store;

public class BridgeSettingsEffects
{
    private readonly ILogger<BridgeSettingsEffects> _logger;
    private readonly IBridgeSettingsClient _settingsClient;
    private readonly IState<BridgeSettingsState> _settingsState;
    private readonly NavigationManager _navigationManager;
    private readonly ILocalStorageService _localStorageService;
    private readonly IBroadcastChannelService _broadcastChannelService;
    private readonly IBrowserTabService _tabService;
    private readonly ISnackbar _snackbar;
    private readonly IState<CompanySelectionState> _companySelectionState;
    /// <summary>
    /// Set once the broadcast callback is registered, so repeated sign-ins don't register another.
    /// The callback clears it after handling a message it can deserialize, but the flag stays set
    /// if deserialization throws.
    /// </summary>
    private bool _isLoginBroadcastChannelOpen;

    public BridgeSettingsEffects(
        ILogger<BridgeSettingsEffects> logger,
        IBridgeSettingsClient settingsClient,
        IState<BridgeSettingsState> settingsState,
        NavigationManager navigationManager,
        ILocalStorageService localStorageService,
        IBrowserTabService tabService,
        IBroadcastChannelService broadcastChannelService,
        ISnackbar snackbar,
        IState<CompanySelectionState> companySelectionState)
    {
        _logger = logger;
        _settingsClient = settingsClient;
        _settingsState = settingsState;
        _navigationManager = navigationManager;
        _localStorageService = localStorageService;
        _tabService = tabService;
        _broadcastChannelService = broadcastChannelService;
        _snackbar = snackbar;
        _companySelectionState = companySelectionState;
    }

    [EffectMethod]
    public async Task GetBridgeSettings(GetBridgeSettingsAction action, IDispatcher dispatcher)
    {
        try
        {
            // The client returns settings, companies and warning texts together. Any exception
            // from the call becomes a failure action with a fixed message.
            var (bridgeSettings, companies, warnings) = await _settingsClient.GetBridgeSettingsAsync().ConfigureAwait(false);

            dispatcher.Dispatch(new GetBridgeSettingsSuccessAction(bridgeSettings, companies, warnings));
        }
        catch (Exception ex)
        {
            dispatcher.Dispatch(new GetBridgeSettingsFailureAction { Exception = ex, Message = "Failed to load Bridge settings." });
        }
    }

    [EffectMethod]
    public Task ShowWarningSnacksIfApplicable(GetBridgeSettingsSuccessAction action, IDispatcher dispatcher)
    {
        // Each warning is shown as its own snackbar and also logged. An empty list shows nothing.
        foreach (var warning in action.Warnings)
        {
            _snackbar.Add(warning, Severity.Warning);
            _logger.LogWarning(warning);
        }

        return Task.CompletedTask;
    }

    [EffectMethod]
    public async Task SaveBridgeSettings(SaveBridgeSettingsAction action, IDispatcher dispatcher)
    {
        try
        {
            var (bridgeSettings, hasAccessToken) = await _settingsClient.SaveBridgeSettingsAsync(action.BridgeSettings).ConfigureAwait(false);

            dispatcher.Dispatch(new SaveBridgeSettingsSuccessAction(bridgeSettings));

            // The success action is dispatched either way. Sign-in starts only when the server
            // reports no access token, and it uses the settings just returned.
            if (!hasAccessToken)
            {
                dispatcher.Dispatch(new BusinessCentralOAuthLoginAction(bridgeSettings));
            }
        }
        catch (Exception ex)
        {
            dispatcher.Dispatch(new SaveBridgeSettingsFailureAction { Exception = ex, Message = "Failed to save Bridge settings." });
        }
    }

    [EffectMethod]
    public Task LoadConfigFromCompanySelection(SelectCompanyAction action, IDispatcher dispatcher)
    {
        // No reload is dispatched before settings have loaded once, or when the company name is
        // blank.
        if (!_settingsState.Value.Initialized || string.IsNullOrWhiteSpace(action.CompanyName))
        {
            return Task.CompletedTask;
        }

        var selectedCompany = _companySelectionState.Value.Items.Find(z => z.Name == action.CompanyName);
        var integrationStatusCode = selectedCompany?.Integrations.Find(z => z.Id == "bridge")?.InitializationStatus.StatusCode;
        // An unknown company or one without a bridge entry gives a null status here, so the reload
        // still runs. Only a Conflicted status skips it.
        if (integrationStatusCode == MiveNia.Exporter.Web.Core.Features.CompanySelection.Models.StatusCode.Conflicted)
        {
            return Task.CompletedTask;
        }

        dispatcher.Dispatch(new GetBridgeSettingsAction());

        return Task.CompletedTask;
    }

    [EffectMethod]
    public async Task LoginToBusinessCentral(BusinessCentralOAuthLoginAction action, IDispatcher dispatcher)
    {
        var redirectUrl =
            $"{_navigationManager.ToAbsoluteUri(_navigationManager.Uri).GetLeftPart(UriPartial.Authority)}/bridge/oauth";
        var codeVerifier = GenerateCodeVerifier();
        var codeChallenge = GenerateCodeChallenge(codeVerifier);
        // The scopes are joined with an already-encoded space, so they travel as one
        // space-separated scope value in the query.
        var scopes = string.Join("%20", "User.Read", "offline_access", "https://api.financials.dynamics.com/user_impersonation", "https://api.financials.dynamics.com/Financials.ReadWrite.All");
        var bridgeSettings = action.BridgeSettings;
        // Builds the authorize address from the settings' scheme, host and tenant, and sends the
        // S256 challenge rather than the verifier itself.
        var uriBuilder = new UriBuilder(bridgeSettings.OAuthScheme, bridgeSettings.OAuthHostName)
        {
            Path = $"{bridgeSettings.TenantId}/oauth2/v2.0/authorize",
            Query =
                $"client_id={bridgeSettings.ClientId}&response_type=code&redirect_uri={redirectUrl}&response_mode=query&scope={scopes}&code_challenge={codeChallenge}&code_challenge_method=S256"
        };

        // Both values are written under fixed keys before the tab opens, so they are stored before
        // any redirect from the authorize page can happen.
        await _localStorageService.SetItemAsync("BridgeOAuthRedirectUrl", redirectUrl).ConfigureAwait(false);
        await _localStorageService.SetItemAsync("BridgeOAuthCodeVerifier", codeVerifier).ConfigureAwait(false);

        if (!_isLoginBroadcastChannelOpen)
        {
            // The callback parses the message as an OAuthResult. On success it dispatches the
            // success action and a companies reload; otherwise it dispatches a failure action with
            // the returned message and exception. It returns true once handled, and false after
            // logging if parsing throws.
            await _broadcastChannelService.SetupMessageReceivedCallbackAsync("BusinessCentralOAuthLoginComplete",
                async (json) =>
                {
                    try
                    {
                        var result = JsonSerializer.Deserialize<OAuthResult>(json);
                        if (result!.Succeeded)
                        {
                            dispatcher.Dispatch(new BusinessCentralOAuthLoginSuccessAction(result.Message ?? "Successfully logged in."));
                            dispatcher.Dispatch(new GetCompaniesAction());
                        }
                        else
                        {
                            dispatcher.Dispatch(new BusinessCentralOAuthLoginFailureAction { Message = result.Message, Exception = result.Ex });
                        }

                        _isLoginBroadcastChannelOpen = false;

                        return true;
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex.ToString());

                        return false;
                    }
                }).ConfigureAwait(false);

            _isLoginBroadcastChannelOpen = true;
        }

        await _tabService.OpenTabAsync(uriBuilder.Uri).ConfigureAwait(false);

        // Returns 43 characters, each drawn uniformly from the 66 allowed characters by a
        // cryptographic random source.
        static string GenerateCodeVerifier()
        {
            const string allowableCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._~";
            var chars = new char[43];
            for (var i = 0; i < chars.Length; i++)
                chars[i] = allowableCharacters[RandomNumberGenerator.GetInt32(allowableCharacters.Length)];
            return new string(chars);
        }

        // Returns the SHA-256 of the verifier's UTF-8 bytes in base64url without padding. The 32
        // hash bytes give 44 base64 characters ending in one '=', which is trimmed to leave 43,
        // and '+' and '/' are replaced with '-' and '_'.
        static string GenerateCodeChallenge(string codeVerifier)
        {
            using var sha256 = SHA256.Create();
            return Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(codeVerifier)))
                .TrimEnd('=')
                .Replace('+', '-')
                .Replace('/', '_');
        }
    }

    [EffectMethod]
    public Task ShowSuccessfulLoginSnack(BusinessCentralOAuthLoginSuccessAction action, IDispatcher dispatcher)
    {
        _snackbar.Add(action.Message, Severity.Success);

        return Task.CompletedTask;
    }

    [EffectMethod]
    public async Task GetCompanies(GetCompaniesAction action, IDispatcher dispatcher)
    {
        try
        {
            // Dispatched after a successful sign-in. An exception becomes a failure action with a
            // fixed message.
            var companies = await _settingsClient.GetCompaniesAsync().ConfigureAwait(false);

            dispatcher.Dispatch(new GetCompaniesSuccessAction(companies));
        }
        catch (Exception ex)
        {
            dispatcher.Dispatch(new GetCompaniesFailureAction { Exception = ex, Message = "Failed to reload companies." });
        }
    }
}
