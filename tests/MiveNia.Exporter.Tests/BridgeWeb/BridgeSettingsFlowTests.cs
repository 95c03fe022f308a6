/*
 * The real effects and client are wired to substitutes that record what they receive. Every
 * dispatched action goes into _dispatched, every local-storage write into _stored, and the
 * generated gRPC client returns canned calls built by Call. SaveWithoutTokenAsync is the common
 * opening: a save answered with HasValidAccessToken false must dispatch a login action. Running
 * that login opens a browser tab and registers a broadcast-channel callback, which the tests
 * capture and invoke to simulate the OAuth page's result. The PKCE test recomputes the S256
 * challenge from the stored verifier and compares it with the one in the opened URL.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Web;
using AutoMapper;
using Blazored.LocalStorage;
using Fluxor;
using Grpc.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging.Abstractions;
using MiveNia.Exporter.Bridge.Protobuf;
using MiveNia.Exporter.Bridge.Web.Features.OAuth.Models;
using MiveNia.Exporter.Bridge.Web.Features.Settings.Clients;
using MiveNia.Exporter.Bridge.Web.Features.Settings.Models;
using MiveNia.Exporter.Bridge.Web.Features.Settings.Store;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
using MiveNia.Exporter.Web.Core.Utilities;
using MudBlazor;
using NSubstitute;
using Xunit;
using Company = MiveNia.Exporter.Web.Core.Features.CompanySelection.Models.Company;
using Integration = MiveNia.Exporter.Web.Core.Features.CompanySelection.Models.Integration;

namespace MiveNia.Exporter.Tests.BridgeWeb;

/// <summary>
/// Save, PKCE sign-in and company reload through BridgeSettingsEffects and the real
/// BridgeSettingsClient over a double of the generated gRPC client.
/// </summary>
public class BridgeSettingsFlowTests
{
    private readonly BridgeSettingsRpcService.BridgeSettingsRpcServiceClient _grpc = Substitute.For<BridgeSettingsRpcService.BridgeSettingsRpcServiceClient>();
    private readonly ILocalStorageService _storage = Substitute.For<ILocalStorageService>();
    private readonly IBrowserTabService _tabs = Substitute.For<IBrowserTabService>();
    private readonly IBroadcastChannelService _channel = Substitute.For<IBroadcastChannelService>();
    private readonly Dictionary<string, string> _stored = new();
    private readonly List<object> _dispatched = new();
    private readonly IDispatcher _dispatcher = Substitute.For<IDispatcher>();
    private readonly BridgeSettingsEffects _effects;

    /// <summary>
    /// Wraps a value as an already-completed unary call with empty headers and trailers and a
    /// success status, the shape the generated client's Async methods return.
    /// </summary>
    internal static AsyncUnaryCall<T> Call<T>(T response) =>
        new(Task.FromResult(response), Task.FromResult(new Metadata()), () => Status.DefaultSuccess, () => new Metadata(), () => { });

    /// <summary>
    /// Builds a substitute state whose Value is fixed; BridgePageTests also uses it.
    /// </summary>
    internal static IState<T> StateOf<T>(T value)
    {
        var state = Substitute.For<IState<T>>();
        state.Value.Returns(value);
        return state;
    }

    private sealed class TestNavigationManager : NavigationManager
    {
        /// <summary>
        /// Sets the base URI and current page; the expected redirect_uri is this base plus
        /// bridge/oauth.
        /// </summary>
        public TestNavigationManager() => Initialize("http://localhost:5000/", "http://localhost:5000/bridge/settings");
    }

    public BridgeSettingsFlowTests()
    {
        // Loads mapping profiles from the web models' assembly so the client maps between protobuf
        // and model types.
        var mapper = new MapperConfiguration(c => c.AddMaps(typeof(BridgeSettings).Assembly)).CreateMapper();
        var companyState = StateOf(new CompanySelectionState { SelectedCompanyName = "TWO" });
        var client = new BridgeSettingsClient(_grpc, mapper, companyState);
        // Records every dispatch in order so tests can search for actions by type.
        _dispatcher.When(d => d.Dispatch(Arg.Any<object>())).Do(c => _dispatched.Add(c.Arg<object>()));
        // Keeps the last value written for each key, so the stored verifier and redirect can be
        // read back.
        _storage.When(s => s.SetItemAsync(Arg.Any<string>(), Arg.Any<string>(), Arg.Any<CancellationToken>()))
            .Do(c => _stored[c.ArgAt<string>(0)] = c.ArgAt<string>(1));
        _effects = new BridgeSettingsEffects(NullLogger<BridgeSettingsEffects>.Instance, client,
            StateOf(new BridgeSettingsState()), new TestNavigationManager(), _storage, _tabs, _channel,
            Substitute.For<ISnackbar>(), companyState);
    }

    private async Task<Func<string, Task<bool>>> SaveWithoutTokenAsync()
    {
        _grpc.SaveBridgeSettingsAsync(Arg.Any<SaveBridgeSettingsRequest>(), Arg.Any<Metadata>(), Arg.Any<DateTime?>(), Arg.Any<CancellationToken>())
            .Returns(c => Call(new SaveBridgeSettingsResponse { Settings = c.Arg<SaveBridgeSettingsRequest>().Settings, HasValidAccessToken = false }));
        Func<string, Task<bool>> callback = null;
        // Captures the callback the effects register on the BusinessCentralOAuthLoginComplete
        // channel.
        _channel.SetupMessageReceivedCallbackAsync("BusinessCentralOAuthLoginComplete", Arg.Do<Func<string, Task<bool>>>(f => callback = f))
            .Returns(Task.CompletedTask);

        // Id and CompanyId are unset, as on a first save.
        var settings = new BridgeSettings
        {
            TenantId = "tenant", Environment = "Production", ClientId = "client", ClientSecret = "secret",
            StartDate = new DateTime(2024, 1, 1), OAuthScheme = "https", OAuthHostName = "login.example", PageSize = 100, BatchSize = 20,
        };
        // The save must dispatch exactly one login action, which is then run by hand, because the
        // substituted dispatcher runs no effects.
        await _effects.SaveBridgeSettings(new SaveBridgeSettingsAction(settings), _dispatcher);
        var login = Assert.Single(_dispatched.OfType<BusinessCentralOAuthLoginAction>());
        await _effects.LoginToBusinessCentral(login, _dispatcher);

        return callback;
    }

    [Fact]
    public async Task Save_without_valid_token_starts_pkce_sign_in_redirecting_to_bridge_oauth()
    {
        await SaveWithoutTokenAsync();

        // The date, which has an unspecified kind, must be sent as the same midnight in UTC, and
        // company TWO must be sent as metadata.
        _ = _grpc.Received(1).SaveBridgeSettingsAsync(
            Arg.Is<SaveBridgeSettingsRequest>(r => r.Settings.TenantId == "tenant" && r.Settings.PageSize == 100
                && r.Settings.StartDate.ToDateTime() == new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc)),
            Arg.Is<Metadata>(m => m.GetValue("company-id") == "TWO"), Arg.Any<DateTime?>(), Arg.Any<CancellationToken>());
        Assert.Contains(_dispatched, a => a is SaveBridgeSettingsSuccessAction s && s.BridgeSettings.ClientId == "client");

        // The authorization URL is the Uri passed to OpenTabAsync.
        var opened = (Uri)_tabs.ReceivedCalls().Single(c => c.GetMethodInfo().Name == "OpenTabAsync").GetArguments()[0];
        var query = HttpUtility.ParseQueryString(opened.Query);
        var verifier = _stored["BridgeOAuthCodeVerifier"];
        // Builds the S256 challenge as base64url of the SHA-256 of the verifier's UTF-8 bytes:
        // padding is trimmed, and '+' and '/' become '-' and '_'.
        var challenge = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        // The authorize path is built from the saved OAuthScheme, OAuthHostName and tenant id,
        // followed by the v2.0 authorize segment.
        Assert.Equal("https://login.example/tenant/oauth2/v2.0/authorize", opened.GetLeftPart(UriPartial.Path));
        // The verifier is expected to be 43 characters long, the shortest length PKCE allows.
        Assert.Equal(43, verifier.Length);
        Assert.Equal(challenge, query["code_challenge"]);
        Assert.Equal("S256", query["code_challenge_method"]);
        Assert.Equal("http://localhost:5000/bridge/oauth", query["redirect_uri"]);
        // The same redirect is stored under BridgeOAuthRedirectUrl, the key the OAuth page reads
        // back for the code exchange.
        Assert.Equal("http://localhost:5000/bridge/oauth", _stored["BridgeOAuthRedirectUrl"]);
    }

    [Fact]
    public async Task Selecting_a_company_without_a_bridge_entry_reloads_settings()
    {
        // Company TWO lists only a non-bridge integration, so it has no bridge entry.
        var company = new Company { Name = "TWO", Integrations = { new Integration { Id = "analytics-cloud" } } };
        var effects = new BridgeSettingsEffects(NullLogger<BridgeSettingsEffects>.Instance, Substitute.For<IBridgeSettingsClient>(),
            StateOf(new BridgeSettingsState { Initialized = true }), new TestNavigationManager(), _storage, _tabs, _channel,
            Substitute.For<ISnackbar>(), StateOf(new CompanySelectionState { Items = { company } }));

        // Even with settings already initialized, selecting such a company must request the
        // settings exactly once.
        await effects.LoadConfigFromCompanySelection(new SelectCompanyAction("TWO"), _dispatcher);

        Assert.Single(_dispatched.OfType<GetBridgeSettingsAction>());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task Sign_in_result_on_channel_loads_companies_or_reports_failure(bool succeeded)
    {
        var callback = await SaveWithoutTokenAsync();
        // Clears the save and login actions so that only actions caused by the callback are
        // checked.
        _dispatched.Clear();

        // The callback receives the OAuthResult as JSON and returns true whether sign-in succeeded
        // or failed.
        Assert.True(await callback(JsonSerializer.Serialize(new OAuthResult { Succeeded = succeeded, Message = "msg", Ex = new Exception("x") })));

        if (!succeeded)
        {
            // On failure the message is passed on and no company load starts.
            var failure = Assert.Single(_dispatched.OfType<BusinessCentralOAuthLoginFailureAction>());
            Assert.Equal("msg", failure.Message);
            Assert.Empty(_dispatched.OfType<GetCompaniesAction>());
            return;
        }

        var getCompanies = Assert.Single(_dispatched.OfType<GetCompaniesAction>());
        // Companies are stubbed only after the load action has been seen.
        _grpc.GetCompaniesAsync(Arg.Any<GetCompaniesRequest>(), Arg.Any<Metadata>(), Arg.Any<DateTime?>(), Arg.Any<CancellationToken>())
            .Returns(Call(new GetCompaniesResponse { Companies = { new BusinessCentralCompanyDTO { Id = "c1", Name = "CRONUS", DisplayName = "" } } }));
        await _effects.GetCompanies(getCompanies, _dispatcher);

        var company = Assert.Single(Assert.Single(_dispatched.OfType<GetCompaniesSuccessAction>()).Companies);
        // With an empty DisplayName, PreferredName is expected to fall back to Name.
        Assert.Equal(("c1", "CRONUS"), (company.Id, company.PreferredName));
    }
}
