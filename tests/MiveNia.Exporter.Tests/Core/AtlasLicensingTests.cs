/*
 * Exercises the Atlas licensing types: keys that fail to validate must leave no record that is
 * still in date, and a manager asked about an integration with no software map throws instead of
 * answering.
 */
using Microsoft.Extensions.Logging.Abstractions;
using MiveNia.Exporter.Core.Licensing.Atlas;
using MiveNia.Licensing.Data;
using MiveNia.Licensing.Misc;
using Xunit;

namespace MiveNia.Exporter.Tests.Core;

public class AtlasLicensingTests
{
    [Fact]
    public void LicenceKeys_ThatDoNotValidate_LeaveNoUsableLicence()
    {
        var connector = new AtlasLicenseConnector();

        // Any exception type counts; what matters is the state of LicenseRecords after the
        // failure.
        Assert.ThrowsAny<Exception>(() => connector.CreateFromKeys(new[] { "ABCDEF-GHIJKL-MNOPQR-STUVWX-YZ0123" }, "SITE"));

        Assert.DoesNotContain(connector.LicenseRecords, z => z.Expiration_Date >= DateTime.UtcNow);
    }

    [Fact]
    public async Task IsLicensed_RefusesAnIntegrationWithNoSoftwareMap()
    {
        using var core = new CoreHarness("acme");
        // Only the id bridge gets a map, so analytics-cloud has none.
        var manager = new AtlasLicenseManager(NullLogger<AtlasLicenseManager>.Instance, new LicensingRetryPolicy(0), core.Companies,
            new[] { new SpSoftwareMap(SPSoftware.Bridge, "bridge") });

        await Assert.ThrowsAsync<InvalidOperationException>(() => manager.IsLicensedAsync("acme", "analytics-cloud"));
    }
}
