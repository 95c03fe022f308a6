/*
 * Renders the Bridge Blazor pages with bUnit, MudBlazor services and loose JS interop. The Fluxor
 * dispatcher, action subscriber and company state are substitutes, so each test sees only what the
 * page dispatches or calls. The OAuth callback test supplies a code in the URL plus the stored
 * redirect and verifier, then checks the gRPC call, the broadcast result and the tab close. The
 * settings test raises the companies-loaded action to open the company modal and checks that
 * choosing a company dispatches a save. The Call and StateOf helpers come from
 * BridgeSettingsFlowTests.
 */
using Blazored.LocalStorage;
using Bunit;
using Fluxor;
using Grpc.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MiveNia.Exporter.Bridge.Protobuf;
using MiveNia.Exporter.Bridge.Web.Features.OAuth.Clients;
using MiveNia.Exporter.Bridge.Web.Features.OAuth.Pages;
using MiveNia.Exporter.Bridge.Web.Features.Settings.Models;
using MiveNia.Exporter.Bridge.Web.Features.Settings.Pages;
using MiveNia.Exporter.Bridge.Web.Features.Settings.Store;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
using MiveNia.Exporter.Web.Core.Utilities;
using MudBlazor;
using MudBlazor.Services;
using NSubstitute;
using Xunit;
using static MiveNia.Exporter.Tests.BridgeWeb.BridgeSettingsFlowTests;

namespace MiveNia.Exporter.Tests.BridgeWeb;

public class BridgePageTests : IAsyncLifetime
{
    private readonly BunitContext _ctx = new();
    private readonly IDispatcher _dispatcher = Substitute.For<IDispatcher>();
    private readonly IActionSubscriber _subscriber = Substitute.For<IActionSubscriber>();

    public BridgePageTests()
    {
        // Loose mode makes MudBlazor's unplanned JS calls return defaults instead of failing the
        // render.
        _ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        _ctx.Services.AddMudServices();
        _ctx.Services.AddSingleton(_dispatcher);
        _ctx.Services.AddSingleton(_subscriber);
        // The selected company TWO is what the clients are expected to send as company-id
        // metadata.
        _ctx.Services.AddSingleton(StateOf(new CompanySelectionState { SelectedCompanyName = "TWO" }));
    }

    public Task InitializeAsync() => Task.CompletedTask;

    public Task DisposeAsync() => _ctx.DisposeAsync().AsTask();

    [Fact]
    public void Oauth_callback_passes_code_redirect_and_verifier_to_service_and_broadcasts_result()
    {
        var grpc = Substitute.For<OAuthService.OAuthServiceClient>();
        grpc.ProcessBusinessCentralOAuthLoginAsync(Arg.Any<ProcessBusinessCentralOAuthLoginRequest>(), Arg.Any<Metadata>(), Arg.Any<DateTime?>(), Arg.Any<CancellationToken>())
            .Returns(Call(new ProcessBusinessCentralOAuthLoginResponse { Successful = true, Message = "Signed in." }));
        var storage = Substitute.For<ILocalStorageService>();
        storage.GetItemAsync<string>("BridgeOAuthRedirectUrl", Arg.Any<CancellationToken>()).Returns("http://localhost/bridge/oauth");
        storage.GetItemAsync<string>("BridgeOAuthCodeVerifier", Arg.Any<CancellationToken>()).Returns("verifier");
        var channel = Substitute.For<IBroadcastChannelService>();
        var tabs = Substitute.For<IBrowserTabService>();
        _ctx.Services.AddSingleton(storage);
        _ctx.Services.AddSingleton(channel);
        _ctx.Services.AddSingleton(tabs);
        // The real OAuthClient wraps the substituted gRPC client, so the company-id header is
        // added by the client code under test.
        _ctx.Services.AddSingleton<IOAuthClient>(sp => new OAuthClient(grpc, sp.GetRequiredService<IState<CompanySelectionState>>()));
        // Navigating before render gives the page its code query value.
        _ctx.Services.GetRequiredService<NavigationManager>().NavigateTo("/bridge/oauth?code=abc&state=1");

        var cut = _ctx.Render<OAuth>();

        // Waits until the asynchronous login flow closes the tab; the remaining checks then run
        // against calls already made.
        cut.WaitForAssertion(() => tabs.Received(1).CloseTabAsync());
        grpc.Received(1).ProcessBusinessCentralOAuthLoginAsync(
            Arg.Is<ProcessBusinessCentralOAuthLoginRequest>(r => r.AuthCode == "abc" && r.RedirectUrl == "http://localhost/bridge/oauth" && r.CodeVerifier == "verifier"),
            Arg.Is<Metadata>(m => m.GetValue("company-id") == "TWO"), Arg.Any<DateTime?>(), Arg.Any<CancellationToken>());
        // The result reaches other tabs as a broadcast whose JSON carries Succeeded and Message.
        channel.Received(1).BroadcastMessageAsync("BusinessCentralOAuthLoginComplete", "{\"Succeeded\":true,\"Message\":\"Signed in.\"}");
        Assert.Contains("Signed in.", cut.Markup);
    }

    [Fact]
    public void Choosing_a_company_in_the_modal_saves_it()
    {
        _ctx.Services.AddTransient<PasswordVisibility>();
        var settings = new BridgeSettings
        {
            TenantId = "tenant", Environment = "Production", ClientId = "client", ClientSecret = "secret", StartDate = new DateTime(2024, 1, 1),
        };
        var companies = new List<Company> { new() { Id = "c1", Name = "A" }, new() { Id = "c2", Name = "B" } };
        // The state has companies but no CompanyId, which is the case in which the modal opens.
        _ctx.Services.AddSingleton(StateOf(new BridgeSettingsState { Initialized = true, BridgeSettings = settings, Companies = companies }));
        Action<GetCompaniesSuccessAction> companiesLoaded = null;
        // Captures the page's subscription to GetCompaniesSuccessAction so the test can raise that
        // action itself.
        _subscriber.SubscribeToAction(Arg.Any<object>(), Arg.Do<Action<GetCompaniesSuccessAction>>(a => companiesLoaded = a));
        // The popover provider is rendered in the same context so that MudSelect has one to attach
        // to.
        _ctx.Render<MudPopoverProvider>();
        var cut = _ctx.Render<Settings>();

        // The sign-in's company reload opens the modal while no company is chosen.
        companiesLoaded(new GetCompaniesSuccessAction(companies));
        cut.Render();
        // The last MudSelect is taken as the modal's company picker.
        var select = cut.FindComponents<MudSelect<string>>().Last();
        cut.InvokeAsync(() => select.Instance.ValueChanged.InvokeAsync("c2"));
        cut.Find(".create-company form").Submit();

        // Submitting dispatches exactly one save whose settings carry the chosen id, and the modal
        // is removed from the markup.
        _dispatcher.Received(1).Dispatch(Arg.Is<SaveBridgeSettingsAction>(a => a.BridgeSettings.CompanyId == "c2"));
        Assert.Empty(cut.FindAll(".create-company"));
    }
}
