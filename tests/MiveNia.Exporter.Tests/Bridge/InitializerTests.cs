/*
 * Exercises the IBridgeInitializer sign-in states against the harness. A refresh reads the stored
 * refresh token, exchanges it at the token URL, saves the new tokens and schedules Quartz jobs in
 * the company's job group. SignInAsync is the shared path into the Ok state, which the RPC service
 * tests also use. Its two refreshes must run in this order, because the first, with no token
 * stored, is checked to make no HTTP call. JobsAsync lists the group's jobs so tests can see what
 * a sign-in or reset left scheduled.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using MiveNia.Exporter.Bridge;
using MiveNia.Exporter.Core;
using MiveNia.Exporter.Core.OAuth.Models;
using Quartz;
using Quartz.Impl.Matchers;
using Xunit;

namespace MiveNia.Exporter.Tests.Bridge;

public class InitializerTests
{
    /// <summary>
    /// The key of the job that re-runs the refresh; its trigger time shows when the next refresh or
    /// retry is due.
    /// </summary>
    internal static readonly JobKey RefreshJob = new("AuthRefreshJob", "acme:bridge");

    internal static async Task<IReadOnlyCollection<JobKey>> JobsAsync(BridgeHarness h) =>
        await h.Scheduler.GetJobKeys(GroupMatcher<JobKey>.GroupEquals("acme:bridge"));

    /// <summary>
    /// Without a refresh token the first refresh leaves the Bridge NotAuthenticated; once one is
    /// stored, the next refresh signs in and the Bridge schedules its jobs and becomes Ok.
    /// </summary>
    internal static async Task<IBridgeInitializer> SignInAsync(BridgeHarness h)
    {
        var initializer = h.Provider.GetRequiredService<IBridgeInitializer>();
        await initializer.RefreshAuthenticationAsync(BridgeHarness.Company);
        Assert.Equal(StatusCode.NotAuthenticated, initializer.GetStatus(BridgeHarness.Company).StatusCode);
        // With no stored refresh token, the token endpoint is not called at all.
        Assert.Empty(h.Http.Requests);

        h.StoreToken(OAuthTokenType.Refresh, "R1");
        // Every later request gets a token response with access token A2 and refresh token R2.
        h.Http.Respond = (_, _) => FakeHttpHandler.Token("A2", "R2");
        await initializer.RefreshAuthenticationAsync(BridgeHarness.Company);
        Assert.Equal(StatusCode.Ok, initializer.GetStatus(BridgeHarness.Company).StatusCode);
        return initializer;
    }

    [Fact]
    public async Task Refresh_WithoutToken_IsNotAuthenticated_ThenWithToken_SavesTokensSchedulesRefreshAndExportJobs()
    {
        using var h = new BridgeHarness();
        await SignInAsync(h);

        // The refresh is a form post using the refresh_token grant, the stored token and the
        // harness client id.
        var form = Assert.Single(h.Http.BodiesTo(BridgeHarness.TokenUrl));
        Assert.Contains("grant_type=refresh_token", form);
        Assert.Contains("refresh_token=R1", form);
        Assert.Contains("client_id=client-1", form);

        var tokens = h.Db.Table<OAuthToken>().Rows;
        Assert.Equal("A2", Assert.Single(tokens, t => t.TokenType == OAuthTokenType.Access).Token);
        // Both returned tokens replace the stored ones, leaving exactly one row per token type.
        Assert.Equal("R2", Assert.Single(tokens, t => t.TokenType == OAuthTokenType.Refresh).Token);

        var refreshAt = Assert.Single(await h.Scheduler.GetTriggersOfJob(RefreshJob)).StartTimeUtc;
        // The next refresh is due 49 to 50 minutes ahead, before the roughly one-hour access token
        // expiry that the RPC login test checks.
        Assert.InRange(refreshAt - DateTimeOffset.UtcNow, TimeSpan.FromMinutes(49), TimeSpan.FromMinutes(50));
        // Signing in schedules the refresh job plus the five export jobs; names are sorted before
        // comparing.
        Assert.Equal(
            new[] { "AuthRefreshJob", "Customer Export", "GL Transaction Export", "Purchase Document Export", "Sales Document Export", "Vendor Export" },
            (await JobsAsync(h)).Select(k => k.Name).Order());
    }

    /// <summary>
    /// After a failed sign-in the Bridge is NotAuthenticated; each refresh then re-runs the
    /// authentication stage, which keeps retrying every minute unless the grant is invalid.
    /// </summary>
    [Theory]
    [InlineData("{\"error\":\"invalid_grant\",\"error_description\":\"AADSTS70008: The refresh token has expired.\"}", false)]
    [InlineData("{\"error\":\"temporarily_unavailable\"}", true)]
    public async Task Refresh_WhenTokenEndpointRefuses_StaysNotAuthenticated_AndRetriesInAMinuteUnlessGrantIsInvalid(string answer, bool retried)
    {
        using var h = new BridgeHarness();
        var initializer = h.Provider.GetRequiredService<IBridgeInitializer>();
        await initializer.RefreshAuthenticationAsync(BridgeHarness.Company);
        h.StoreToken(OAuthTokenType.Refresh, "R1");
        h.Http.Respond = (_, _) => FakeHttpHandler.Json(HttpStatusCode.BadRequest, answer);

        await initializer.RefreshAuthenticationAsync(BridgeHarness.Company);

        // A single request means a 400 is not retried within the same call, unlike the 503 in the
        // next test.
        Assert.Single(h.Http.Requests);
        Assert.Equal(StatusCode.NotAuthenticated, initializer.GetStatus(BridgeHarness.Company).StatusCode);
        // At most one trigger may exist, and none at all when the grant was invalid.
        var trigger = (await h.Scheduler.GetTriggersOfJob(RefreshJob)).SingleOrDefault();
        Assert.Equal(retried, trigger != null);
        if (retried)
        {
            Assert.InRange(trigger.StartTimeUtc - DateTimeOffset.UtcNow, TimeSpan.FromSeconds(50), TimeSpan.FromMinutes(1));
        }
    }

    [Fact]
    public async Task Refresh_RetriesATransientTokenEndpointFailure()
    {
        using var h = new BridgeHarness();
        h.StoreToken(OAuthTokenType.Refresh, "R1");
        var calls = 0;
        // The first call fails with 503 and the second succeeds, so A2 can only be stored if the
        // refresh retries within the same call.
        h.Http.Respond = (_, _) => ++calls == 1
            ? FakeHttpHandler.Json(HttpStatusCode.ServiceUnavailable, "")
            : FakeHttpHandler.Token("A2", "R2");

        await h.Provider.GetRequiredService<IBridgeInitializer>().RefreshAuthenticationAsync(BridgeHarness.Company);

        // Exactly two calls are expected: one failure and one success, with no extra retry.
        Assert.Equal(2, calls);
        Assert.Contains(h.Db.Table<OAuthToken>().Rows, t => t.Token == "A2");
    }
}
