/*
 * Saves and reads Analytics Cloud settings through the gRPC settings service while the
 * configuration is backed by the same rows. Rows live in a FakeRepository, and the SQL
 * configuration provider reads them back through a FakeDapper that returns repo.Rows. The
 * provider's output is bound to an options monitor that the context, initializer and ingress
 * factory all share. The test checks that saving updates the existing row, that Get returns the
 * saved values, and that the authentication probe run during the save already used the reloaded
 * token and URL.
 */
using AutoMapper;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using MiveNia.Exporter.AnalyticsCloud.Protobuf;
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Configuration;
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Db;
using MiveNia.Exporter.Core;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.Configuration.Sql;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Utilities;
using Xunit;
using SettingsRpcService = MiveNia.Exporter.AnalyticsCloud.UserSettings.AnalyticsCloudSettingsRpcService;

namespace MiveNia.Exporter.Tests.AnalyticsCloud;

public class SettingsTests
{
    [Fact]
    public async Task Save_stores_the_row_reloads_and_authenticates_with_the_new_values_and_Get_returns_them()
    {
        // The production mapping profile, shared by the provider and the service.
        var mapper = new MapperConfiguration(c => c.AddProfile<MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.MappingProfile>()).CreateMapper();
        var id = Guid.NewGuid();
        var repo = new FakeRepository<AnalyticsCloudSettings>();
        // The stored row has an interval of 90, a value the saved DTO below does not set.
        repo.Rows.Add(new AnalyticsCloudSettings { Id = id, Token = "old", CompanyId = "co-1", ApiUrl = "https://old.test/", ApiBatchSize = 10, SystemSyncIntervalSeconds = 90 });
        // The settings source reads the stored row back through the database seams.
        var dapper = new FakeDapper { Rows = type => type == typeof(AnalyticsCloudSettings) ? repo.Rows : Array.Empty<object>() };
        var configuration = new ConfigurationBuilder()
            .AddProvider(_ => new SqlConfigurationProvider<AnalyticsCloudSettings, AnalyticsCloudOptions>("analytics-cloud",
                new FakeConnectionFactory(), new SqlServerPolicies(), dapper, new SqlQueryProvider<AnalyticsCloudSettings>(AC.Reader()), mapper)
            {
                // Gives the provider its one company; the connection string is never used by the
                // fake factory.
                Companies = new CompanyOptionsDictionary { [AC.Company] = new CompanyOptions { ConnectionString = "Server=none" } },
            })
            .Build();
        // The options are bound from the configuration, so a reload of the provider shows up in
        // this monitor.
        var options = new ServiceCollection()
            .Configure<AnalyticsCloudOptionsDictionary>(configuration.GetSection("AnalyticsCloudOptions"))
            .BuildServiceProvider()
            .GetRequiredService<IOptionsMonitor<AnalyticsCloudOptionsDictionary>>();
        var handler = StubHandler.Ok();
        var initializer = new OpenInitializer(options, AC.Ingress(handler, options));
        // The company starts in Ok, as after a successful start-up.
        initializer.SetStatus(AC.Company, StatusCode.Ok);
        var service = new SettingsRpcService(NullLogger<SettingsRpcService>.Instance, AC.Context(options), mapper, repo,
            new DateTimeOffsetProvider(), configuration, initializer);

        // The request's Id is empty, yet the result keeps the stored row's id and the repository
        // still holds one row, so the existing row was updated rather than a new one added.
        var saved = await service.SaveAnalyticsCloudSettings(new SaveAnalyticsCloudSettingsRequest
        {
            Settings = new AnalyticsCloudSettingsDTO { Id = "", Token = "new", CompanyId = "co-2", ApiUrl = "https://ac.test/", ApiBatchSize = 25 },
        }, new TestCallContext());
        var read = await service.GetAnalyticsCloudSettings(new GetAnalyticsCloudSettingsRequest(), new TestCallContext());

        // The expected id is the stored row's id, not the empty one that was sent.
        var expected = new AnalyticsCloudSettingsDTO { Id = id.ToString(), Token = "new", CompanyId = "co-2", ApiUrl = "https://ac.test/", ApiBatchSize = 25 };
        Assert.Equal(expected, saved.Settings);
        Assert.Equal(expected, read.Settings);
        // The same row was updated, keeping the interval the client does not send.
        Assert.Equal(90, Assert.Single(repo.Rows).SystemSyncIntervalSeconds);
        // The authentication refresh already used the reloaded values.
        var (request, _) = Assert.Single(handler.Requests);
        // The probe went to the new ApiUrl.
        Assert.Equal("https://ac.test/api/exporter/events/", request.RequestUri.ToString());
        Assert.Equal("Token new", request.Headers.GetValues("Authorization").Single());
    }
}
