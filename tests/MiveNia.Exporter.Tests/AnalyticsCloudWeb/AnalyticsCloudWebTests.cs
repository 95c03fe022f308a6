/*
 * Exercises the Analytics Cloud web client against NSubstitute stubs of the generated gRPC
 * clients, with real AutoMapper profiles, real Fluxor effects and bUnit-rendered MudBlazor
 * components. Every action sent to the substituted dispatcher is appended to one list, and each
 * test asserts on that list by action type. The settings tests follow load, save and
 * company-selection effects; the export tests render the settings page, drive the export modal's
 * date picker and submit, then replay the dispatched action through the export effects to check
 * the gRPC request and the failure path. The selected company is always "TWO", which the clients
 * send as the company-id header.
 */
using AutoMapper;
using Bunit;
using Fluxor;
using Grpc.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiveNia.Exporter.AnalyticsCloud.Protobuf;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Clients;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Components;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Models;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Store;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Clients;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Models;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Pages;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Store;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
using MiveNia.Exporter.Web.Core.Utilities;
using MudBlazor;
using MudBlazor.Services;
using NSubstitute;
using NSubstitute.ExceptionExtensions;
using Xunit;
using Company = MiveNia.Exporter.Web.Core.Features.CompanySelection.Models.Company;
using Integration = MiveNia.Exporter.Web.Core.Features.CompanySelection.Models.Integration;

namespace MiveNia.Exporter.Tests.AnalyticsCloudWeb;

public class AnalyticsCloudWebTests : IAsyncLifetime
{
    /// <summary>
    /// One bUnit context per test instance; xUnit creates a fresh instance for each test, so
    /// rendered components and registered services never leak between tests.
    /// </summary>
    private readonly BunitContext _ctx = new();
    /// <summary>
    /// Profiles are loaded from the settings model's assembly, so the tests run the same mappings
    /// the web app uses.
    /// </summary>
    private readonly IMapper _mapper = new MapperConfiguration(c => c.AddMaps(typeof(AnalyticsCloudSettings).Assembly)).CreateMapper();
    private readonly IState<CompanySelectionState> _companyState = StateOf(new CompanySelectionState { SelectedCompanyName = "TWO" });
    /// <summary>
    /// Shared by the export tests: one stubs it before rendering is checked, the other makes it
    /// throw.
    /// </summary>
    private readonly EventHistoryRpcService.EventHistoryRpcServiceClient _exportGrpc = Substitute.For<EventHistoryRpcService.EventHistoryRpcServiceClient>();
    private readonly List<object> _dispatched = new();
    private readonly IDispatcher _dispatcher = Substitute.For<IDispatcher>();

    public AnalyticsCloudWebTests()
    {
        // Captures every dispatched action so tests can pick them out with OfType instead of
        // checking Received calls.
        _dispatcher.When(d => d.Dispatch(Arg.Any<object>())).Do(c => _dispatched.Add(c.Arg<object>()));
        // Loose mode answers MudBlazor's JavaScript calls with default results instead of throwing
        // on each unplanned call.
        _ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        _ctx.Services.AddMudServices();
        _ctx.Services.AddSingleton(_dispatcher);
        // Components that subscribe to actions only need a substitute that accepts the
        // subscription.
        _ctx.Services.AddSingleton(Substitute.For<IActionSubscriber>());
    }

    public Task InitializeAsync() => Task.CompletedTask;

    public Task DisposeAsync() => _ctx.DisposeAsync().AsTask();

    /// <summary>
    /// A substitute state whose Value always returns the given object, so effects and components
    /// read fixed state.
    /// </summary>
    private static IState<T> StateOf<T>(T value)
    {
        var state = Substitute.For<IState<T>>();
        state.Value.Returns(value);
        return state;
    }

    /// <summary>
    /// Wraps a response in an already completed unary call with success status and empty headers
    /// and trailers, which is what the stubbed generated Async methods must return.
    /// </summary>
    private static AsyncUnaryCall<T> Call<T>(T response) =>
        new(Task.FromResult(response), Task.FromResult(new Metadata()), () => Status.DefaultSuccess, () => new Metadata(), () => { });

    /// <summary>
    /// Builds the real export client over the stubbed gRPC client, so its mapping and company
    /// header run for real.
    /// </summary>
    private EventHistoryExportEffects ExportEffects() => new(new EventHistoryExportClient(_mapper, _exportGrpc, _companyState));

    [Fact]
    public async Task Settings_load_and_save_round_trip_through_mapping()
    {
        var grpc = Substitute.For<AnalyticsCloudSettingsRpcService.AnalyticsCloudSettingsRpcServiceClient>();
        grpc.GetAnalyticsCloudSettingsAsync(Arg.Any<GetAnalyticsCloudSettingsRequest>(), Arg.Any<Metadata>(), Arg.Any<DateTime?>(), Arg.Any<CancellationToken>())
            .Returns(Call(new GetAnalyticsCloudSettingsResponse { Settings = new() { Id = "1", CompanyId = "co", Token = "tok", ApiUrl = "https://api", ApiBatchSize = 50 } }));
        grpc.SaveAnalyticsCloudSettingsAsync(Arg.Any<SaveAnalyticsCloudSettingsRequest>(), Arg.Any<Metadata>(), Arg.Any<DateTime?>(), Arg.Any<CancellationToken>())
            .Returns(c => Call(new SaveAnalyticsCloudSettingsResponse { Settings = c.Arg<SaveAnalyticsCloudSettingsRequest>().Settings }));
        var effects = new AnalyticsCloudSettingsEffects(
            new AnalyticsCloudSettingsClient(NullLogger<AnalyticsCloudSettingsClient>.Instance, grpc, _mapper, _companyState),
            StateOf(new AnalyticsCloudSettingsState()), _companyState);

        await effects.GetAnalyticsCloudSettings(new GetAnalyticsCloudSettingsAction(), _dispatcher);
        var loaded = Assert.Single(_dispatched.OfType<GetAnalyticsCloudSettingsSuccessAction>()).AnalyticsCloudSettings;
        // Comparing tuples checks every mapped field in one assertion.
        Assert.Equal(("1", "co", "tok", "https://api", 50), (loaded.Id, loaded.CompanyId, loaded.Token, loaded.ApiUrl, loaded.ApiBatchSize));

        // A form filled in after a failed load has no Id, company or token.
        await effects.SaveAnalyticsCloudSettings(new SaveAnalyticsCloudSettingsAction(new AnalyticsCloudSettings { ApiUrl = "https://new", ApiBatchSize = 10 }), _dispatcher);
        var saved = Assert.Single(_dispatched.OfType<SaveAnalyticsCloudSettingsSuccessAction>()).AnalyticsCloudSettings;
        // Token comes back as an empty string rather than null because proto3 string fields hold
        // "" when unset.
        Assert.Equal(("https://new", 10, ""), (saved.ApiUrl, saved.ApiBatchSize, saved.Token));
        // Exactly one save call, carrying the selected company "TWO" in the company-id header.
        _ = grpc.Received(1).SaveAnalyticsCloudSettingsAsync(Arg.Any<SaveAnalyticsCloudSettingsRequest>(),
            Arg.Is<Metadata>(m => m.GetValue("company-id") == "TWO"), Arg.Any<DateTime?>(), Arg.Any<CancellationToken>());
    }

    [Fact]
    public async Task Selecting_a_company_whose_integration_is_ok_reloads_settings()
    {
        var ok = new MiveNia.Exporter.Web.Core.Features.CompanySelection.Models.InitializationStatus { StatusCode = MiveNia.Exporter.Web.Core.Features.CompanySelection.Models.StatusCode.Ok };
        var company = new Company { Name = "TWO", Integrations = { new Integration { Id = "analytics-cloud", InitializationStatus = ok } } };
        // Settings are already initialized and the selected company's analytics-cloud integration
        // reports Ok, which is the case in which selecting it must reload settings.
        var effects = new AnalyticsCloudSettingsEffects(Substitute.For<IAnalyticsCloudSettingsClient>(),
            StateOf(new AnalyticsCloudSettingsState { Initialized = true }), StateOf(new CompanySelectionState { Items = { company } }));

        await effects.LoadConfigFromCompanySelection(new SelectCompanyAction("TWO"), _dispatcher);

        // The effect only dispatches the load action; the settings client substitute is not
        // expected to be called here.
        Assert.Single(_dispatched.OfType<GetAnalyticsCloudSettingsAction>());
    }

    [Fact]
    public async Task Export_button_opens_modal_whose_submit_sends_chosen_start_date()
    {
        // The settings page needs these two services from the container before it can render.
        _ctx.Services.AddTransient<PasswordVisibility>();
        _ctx.Services.AddSingleton(StateOf(new AnalyticsCloudSettingsState { Initialized = true, AnalyticsCloudSettings = new() }));
        // The popover provider is rendered first, because the date picker and modal put their
        // content into it.
        _ctx.Render<MudPopoverProvider>();
        var cut = _ctx.Render<Settings>();

        // Exactly one button carries this text; Single fails if it is missing or duplicated.
        cut.FindAll("button").Single(b => b.TextContent.Contains("Export Event History")).Click();
        var picker = cut.FindComponent<MudDatePicker>();
        // The picker starts at January 1 of last year; for a run in 2025 that is 2024-01-01.
        Assert.Equal(new DateTime(DateTime.Now.Year - 1, 1, 1), picker.Instance.Date);
        // DateChanged is raised through the renderer's dispatcher, so the modal's bound value
        // updates the way a user pick would.
        await cut.InvokeAsync(() => picker.Instance.DateChanged.InvokeAsync(new DateTime(2023, 5, 1)));
        cut.FindComponent<EventHistoryExportModal>().Find("form").Submit();

        // The form submit should dispatch one export action; it is then fed to the effects by
        // hand, since the dispatcher substitute runs no effects.
        var action = Assert.Single(_dispatched.OfType<ExportEventHistoryAction>());
        _exportGrpc.ExportEventHistoryAsync(Arg.Any<ExportEventHistoryRequest>(), Arg.Any<Metadata>(), Arg.Any<DateTime?>(), Arg.Any<CancellationToken>())
            .Returns(Call(new ExportEventHistoryResponse()));
        await ExportEffects().ExportEventHistory(action, _dispatcher);
        // The chosen local date must arrive as its UTC instant, so the client converts local time
        // before building the protobuf Timestamp.
        _ = _exportGrpc.Received(1).ExportEventHistoryAsync(
            Arg.Is<ExportEventHistoryRequest>(r => r.StartDate.ToDateTime() == new DateTime(2023, 5, 1).ToUniversalTime()),
            Arg.Is<Metadata>(m => m.GetValue("company-id") == "TWO"), Arg.Any<DateTime?>(), Arg.Any<CancellationToken>());
        Assert.Empty(_dispatched.OfType<ExportEventHistoryFailureAction>());
    }

    [Fact]
    public async Task Failed_export_dispatches_failure_action()
    {
        // Every export call throws an RpcException with status Unavailable, standing in for an
        // unreachable service.
        _exportGrpc.ExportEventHistoryAsync(Arg.Any<ExportEventHistoryRequest>(), Arg.Any<Metadata>(), Arg.Any<DateTime?>(), Arg.Any<CancellationToken>())
            .Throws(new RpcException(new Status(StatusCode.Unavailable, "down")));

        await ExportEffects().ExportEventHistory(new ExportEventHistoryAction(new EventHistory()), _dispatcher);

        // The effect must catch the RPC error and dispatch exactly one failure action instead of
        // letting the exception escape.
        var failure = Assert.Single(_dispatched.OfType<ExportEventHistoryFailureAction>());
        Assert.IsType<RpcException>(failure.Exception);
        Assert.Equal("Unable to export event history.", failure.Message);
    }
}
