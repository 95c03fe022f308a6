/*
 * Boots the Blazor WebAssembly client by creating the host, mounting App on the #app element,
 * registering services and then running. Service setup wires local storage, AutoMapper, MudBlazor,
 * company authorization and Fluxor, then lets the core and each integration module add its own
 * registrations.
 */
using Blazored.LocalStorage;
using Fluxor;
using Fluxor.Blazor.Web.ReduxDevTools;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor.Services;
using MiveNia.Exporter.AnalyticsCloud.Web;
using MiveNia.Exporter.Bridge.Web;
using MiveNia.Exporter.Web;
using MiveNia.Exporter.Web.Core;
using MiveNia.Exporter.Web.Core.Features.CompanySelection;

namespace MiveNia.Exporter.Web;

public static class Program
{
    /// <summary>
    /// The integration modules' assemblies, each found through its Settings page type; Fluxor scans
    /// them for state, reducers and effects.
    /// </summary>
    public static IEnumerable<Assembly> IntegrationAssemblies { get; } =
        new[]
        {
            typeof(AnalyticsCloud.Web.Features.Settings.Pages.Settings).Assembly,
            typeof(Bridge.Web.Features.Settings.Pages.Settings).Assembly,
        };

    public static async Task Main(string[] args)
    {
        var builder = WebAssemblyHostBuilder.CreateDefault(args);
        builder.RootComponents.Add<App>("#app");

        ConfigureServices(builder.Services, builder.HostEnvironment);

        await builder.Build().RunAsync().ConfigureAwait(false);
    }

    private static void ConfigureServices(
        IServiceCollection services,
        IWebAssemblyHostEnvironment hostEnvironment)
    {
        services.AddOptions();
        // JSON kept in local storage is written indented.
        services.AddBlazoredLocalStorage(config => config
            .JsonSerializerOptions.WriteIndented = true);

        // AutoMapper profiles are picked up only from this assembly.
        services.AddAutoMapper(System.Reflection.Assembly.GetExecutingAssembly());
        services.AddMudServices();
        services.AddCompanyAuthorization();
        services.ConfigureFluxor();

        services.AddCore(hostEnvironment);
        services.AddAnalyticsCloud(hostEnvironment);
        services.AddBridge(hostEnvironment);
    }

    private static IServiceCollection ConfigureFluxor(this IServiceCollection services)
    {
        // The scan covers this assembly, both integration assemblies and the assembly holding
        // CompanySelectionState, so the Effects class here is found too.
        var fluxorAssemblies = IntegrationAssemblies
            .Concat(new[] { typeof(CompanySelectionState).Assembly });

        services.AddFluxor(z => z
            .ScanAssemblies(typeof(Program).Assembly, fluxorAssemblies.ToArray())
            .UseReduxDevTools(options => options
                .UseSystemTextJson(_ =>
                {
                    // Redux DevTools shows enums as their names, not numbers.
                    var result = new JsonSerializerOptions();
                    result.Converters.Add(new JsonStringEnumConverter());

                    return result;
                })));

        return services;
    }
}
