using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using MiveNia.Exporter.AnalyticsCloud.UserSettings;
using MiveNia.Exporter.Bridge.UserSettings;
using MiveNia.Exporter.Core;
using MiveNia.Exporter.Core.Configuration.Registry;

namespace MiveNia.Exporter.Service;

/// <summary>
/// Starts the exporter service: the generic host (so the configuration is a reloadable
/// ConfigurationRoot), the company and integration configuration sources, and the Startup.
/// </summary>
public class Program
{
    public static void Main(string[] args) => CreateHostBuilder(args).Build().Run();

    public static IHostBuilder CreateHostBuilder(string[] args) =>
        Host.CreateDefaultBuilder(args)
            // appsettings.json is read from, and company connection strings are written to, the
            // folder of the executable.
            .UseContentRoot(AppContext.BaseDirectory)
            .ConfigureAppConfiguration(config => config
                .AddCompanyRegistry(App.CompanySubKey)
                .AddRegistry(App.InstallerSubKey)
                .AddBridgeSettings()
                .AddAnalyticsCloudSettings())
            .ConfigureWebHostDefaults(web => web
                .UseStaticWebAssets()
                .UseStartup<Startup>());
}
