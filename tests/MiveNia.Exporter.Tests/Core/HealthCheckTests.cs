/*
 * Checks the integration health check and the JSON health-report writer. The first test
 * initializes the company, then one test integration, switching migration failure and licensing on
 * the harness. It asserts that the overall status follows the company's result, while an
 * integration failure only degrades that integration's own entry. The second test writes a
 * hand-built report into an in-memory response body and reads it back as JSON.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using MiveNia.Exporter.Core.Integrations;
using MiveNia.Exporter.Core.Utilities;
using Xunit;

namespace MiveNia.Exporter.Tests.Core;

public class HealthCheckTests
{
    /// <summary>
    /// Company ok with the integration unlicensed gives Healthy overall and Degraded for the entry.
    /// Both ok gives Healthy twice. A failed company migration gives Unhealthy overall while the
    /// entry is still Degraded.
    /// </summary>
    [Theory]
    [InlineData(true, false, HealthStatus.Healthy, HealthStatus.Degraded)]
    [InlineData(true, true, HealthStatus.Healthy, HealthStatus.Healthy)]
    [InlineData(false, false, HealthStatus.Unhealthy, HealthStatus.Degraded)]
    public async Task IntegrationHealthCheck_CompanyDecides_IntegrationOnlyDegrades(bool companyOk, bool integrationOk, HealthStatus overall, HealthStatus integrationEntry)
    {
        using var core = new CoreHarness("acme");
        if (!companyOk)
        {
            core.Migrations.Throw = new InvalidOperationException("no schema");
        }

        await core.CompanyInitializer.InitializeAsync("acme");
        core.Licenses.Licensed = integrationOk;
        await core.Integration.InitializeAsync("acme");
        var check = new IntegrationHealthCheck(core.Companies, core.CompanyInitializer, new IIntegrationInitializer[] { core.Integration });

        var result = await check.CheckHealthAsync(new HealthCheckContext());

        Assert.Equal(overall, result.Status);
        // Result data holds one entry per company, keyed by its name, and one per integration,
        // keyed company:integration. Each entry is itself a HealthCheckResult.
        var entry = (HealthCheckResult)result.Data["acme:test"];
        Assert.Equal(integrationEntry, entry.Status);
        Assert.Equal(true, entry.Data["checked"]);
        Assert.Equal(companyOk ? null : "MigrationError", ((HealthCheckResult)result.Data["acme"]).Description);
    }

    [Fact]
    public async Task HealthCheckResponseWriter_WritesStatusNamesAndDurations()
    {
        var http = new DefaultHttpContext();
        http.Response.Body = new MemoryStream();
        var entries = new Dictionary<string, HealthReportEntry>
        {
            ["integrations"] = new(HealthStatus.Degraded, "late", TimeSpan.FromMilliseconds(1500), null, new Dictionary<string, object> { ["acme"] = "Unlicensed" }),
        };

        await HealthCheckResponseWriter.Write(http, new HealthReport(entries, TimeSpan.FromSeconds(2)));

        // The writer leaves the stream positioned at its end, so it is rewound before parsing.
        http.Response.Body.Position = 0;
        var json = JsonDocument.Parse(http.Response.Body).RootElement;
        Assert.Equal("Degraded", json.GetProperty("Status").GetString());
        // Durations are written as TimeSpan strings: 2 seconds becomes 00:00:02 and 1500 ms
        // becomes 00:00:01.5000000.
        Assert.Equal("00:00:02", json.GetProperty("TotalDuration").GetString());
        var component = json.GetProperty("Components").GetProperty("integrations");
        Assert.Equal("00:00:01.5000000", component.GetProperty("Duration").GetString());
        Assert.Equal("Unlicensed", component.GetProperty("Data").GetProperty("acme").GetString());
    }
}
