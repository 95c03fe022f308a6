/*
 * Builds a bUnit test context with the web client's service registrations and a Fluxor store that
 * scans the company-selection feature assembly. Fake gRPC clients are registered as singletons, so
 * components and effects call them instead of the network. The fakes record each request, along
 * with the company-id header where they read it, and answer with already-completed calls built by
 * Reply. Tests dispatch actions, wait for effects with Until, and read CompanySelectionState. The
 * fake company list changes as create and remove requests arrive.
 */
using Blazored.LocalStorage;
using Bunit;
using Xunit;
using Fluxor;
using Google.Protobuf;
using Grpc.Core;
using StatusCode = MiveNia.Exporter.Protobuf.StatusCode;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using MiveNia.Exporter.Protobuf;
using MiveNia.Exporter.Web.Core;
using MiveNia.Exporter.Web.Core.Features.CompanySelection;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
using MudBlazor.Services;

namespace MiveNia.Exporter.Tests.Web;

/// <summary>
/// bUnit context wired like 007's Program (AddCore, AddCompanyAuthorization, Fluxor over Web.Core),
/// with the generated gRPC clients replaced by doubles.
/// </summary>
public sealed class WebContext : BunitContext
{
    /// <summary>
    /// The fakes are exposed so tests can seed responses and inspect recorded requests.
    /// </summary>
    public FakeCompanyRpc Companies { get; } = new();
    public FakeErrorLogRpc ErrorLogs { get; } = new();
    public FakeJobRpc Jobs { get; } = new();

    public WebContext()
    {
        // Loose mode returns default results for JavaScript calls the test has not planned,
        // instead of failing the render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddLogging();
        Services.AddBlazoredLocalStorage();
        Services.AddMudServices();
        Services.AddCompanyAuthorization();
        Services.AddFluxor(o => o.ScanAssemblies(typeof(CompanySelectionState).Assembly));
        Services.AddCore(new HostEnvironment());
        // These are added after AddCore. For a single-service resolve the container returns the
        // last registration, so these fakes take the place of any earlier client registration.
        Services.AddSingleton<CompanyRpcService.CompanyRpcServiceClient>(Companies);
        Services.AddSingleton<ErrorLogRpcService.ErrorLogRpcServiceClient>(ErrorLogs);
        Services.AddSingleton<JobRpcService.JobRpcServiceClient>(Jobs);
        // The store is initialized synchronously in the constructor, before any test dispatches,
        // so reducers and effects are ready for the first action.
        Services.GetRequiredService<IStore>().InitializeAsync().GetAwaiter().GetResult();
    }

    public IDispatcher Dispatcher => Services.GetRequiredService<IDispatcher>();
    public CompanySelectionState Selection => Services.GetRequiredService<IState<CompanySelectionState>>().Value;

    /// <summary>Waits for the effects that the store runs after a dispatch.</summary>
    public static void Until(Func<bool> condition)
    {
        // Polls every 10 ms with a five-second deadline. The assert fails with its message once
        // the deadline passes.
        var end = DateTime.UtcNow.AddSeconds(5);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "condition not reached");
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Builds a DTO whose own status is Ok, with one integration per tuple. Each integration's id
    /// also serves as its display name.
    /// </summary>
    public static CompanyDTO Company(string name, params (string id, StatusCode status)[] integrations)
    {
        var company = new CompanyDTO { Name = name, InitializationStatus = new() { StatusCode = StatusCode.Ok } };
        foreach (var (id, status) in integrations)
            company.Integrations.Add(new IntegrationDTO { Id = id, DisplayName = id, InitializationStatus = new() { StatusCode = status } });
        return company;
    }

    /// <summary>
    /// Wraps a response in an already-completed call with empty headers, success status, empty
    /// trailers and a no-op dispose.
    /// </summary>
    public static AsyncUnaryCall<T> Reply<T>(T response) =>
        new(Task.FromResult(response), Task.FromResult(new Metadata()), () => Status.DefaultSuccess, () => new Metadata(), () => { });

    private sealed class HostEnvironment : IWebAssemblyHostEnvironment
    {
        public string Environment => "Development";
        public string BaseAddress => "http://localhost/";
    }
}

public sealed class FakeCompanyRpc : CompanyRpcService.CompanyRpcServiceClient
{
    public List<CompanyDTO> Companies { get; } = new();
    public List<IMessage> Requests { get; } = new();
    /// <summary>
    /// Tests can replace this reply. By default the connection test reports success.
    /// </summary>
    public TestConnectionResponse Connection { get; set; } = new() { Connected = true };

    /// <summary>
    /// Returns the list's contents at the time of the call, including companies added by
    /// CreateCompanyAsync. This call is not recorded in Requests.
    /// </summary>
    public override AsyncUnaryCall<ListCompaniesResponse> ListCompaniesAsync(ListCompaniesRequest request, CallOptions options) =>
        WebContext.Reply(new ListCompaniesResponse { Companies = { Companies } });

    public override AsyncUnaryCall<TestConnectionResponse> TestConnectionAsync(TestConnectionRequest request, CallOptions options)
    {
        Requests.Add(request);
        return WebContext.Reply(Connection);
    }

    public override AsyncUnaryCall<CreateCompanyResponse> CreateCompanyAsync(CreateCompanyRequest request, CallOptions options)
    {
        Requests.Add(request);
        // The new company has Ok status and no integrations.
        var company = WebContext.Company(request.NewCompany.CompanyName);
        Companies.Add(company);
        return WebContext.Reply(new CreateCompanyResponse { Company = company });
    }

    public override AsyncUnaryCall<RemoveCompanyResponse> RemoveCompanyAsync(RemoveCompanyRequest request, CallOptions options)
    {
        Requests.Add(request);
        // Removes every entry with the name. An unknown name removes nothing but still gets a
        // reply.
        Companies.RemoveAll(z => z.Name == request.CompanyName);
        return WebContext.Reply(new RemoveCompanyResponse { CompanyName = request.CompanyName });
    }
}

public sealed class FakeErrorLogRpc : ErrorLogRpcService.ErrorLogRpcServiceClient
{
    public List<(ListErrorLogsRequest request, string company)> Requests { get; } = new();

    public override AsyncUnaryCall<ListErrorLogsResponse> ListErrorLogsAsync(ListErrorLogsRequest request, CallOptions options)
    {
        // The company-id header is recorded with each request, so tests can check which company a
        // call was made for.
        Requests.Add((request, options.Headers.GetValue("company-id")));
        var response = new ListErrorLogsResponse { TotalSize = 25 };
        // One row per PageSize, numbered from StartIndex. StartIndex 10 with PageSize 5 gives
        // error 10 through error 14. TotalSize stays 25 whatever the page.
        for (var i = 0; i < request.PageSize; i++)
            response.ErrorLogs.Add(new ErrorLog { Description = $"error {request.StartIndex + i}", Timestamp = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(DateTime.UtcNow) });
        return WebContext.Reply(response);
    }
}

public sealed class FakeJobRpc : JobRpcService.JobRpcServiceClient
{
    public List<(IMessage request, string company)> Requests { get; } = new();

    public override AsyncUnaryCall<ListJobsResponse> ListJobsAsync(ListJobsRequest request, CallOptions options)
    {
        Requests.Add((request, options.Headers.GetValue("company-id")));
        // Always the same two jobs in one group, one Normal and one Paused.
        return WebContext.Reply(new ListJobsResponse
        {
            Jobs =
            {
                new Job { Group = "Acme:bridge", Name = "sync", DisplayName = "Sync", Status = "Normal" },
                new Job { Group = "Acme:bridge", Name = "ping", DisplayName = "Ping", Status = "Paused" },
            }
        });
    }

    /// <summary>
    /// Pause and resume only record the request. The fake's job list is fixed, so a later list
    /// still shows the original statuses.
    /// </summary>
    public override AsyncUnaryCall<PauseJobResponse> PauseJobAsync(PauseJobRequest request, CallOptions options)
    {
        Requests.Add((request, options.Headers.GetValue("company-id")));
        return WebContext.Reply(new PauseJobResponse());
    }

    public override AsyncUnaryCall<ResumeJobResponse> ResumeJobAsync(ResumeJobRequest request, CallOptions options)
    {
        Requests.Add((request, options.Headers.GetValue("company-id")));
        return WebContext.Reply(new ResumeJobResponse());
    }
}
