/*
 * Calls the Bridge gRPC services directly and checks their effects on the fake token endpoint, the
 * fake database and the initializer. Each service is built with ActivatorUtilities from a harness
 * scope and called with a TestCallContext. The OAuth test covers the authorization-code exchange
 * and the refresh that follows it at once. The settings tests cover saving a tenant change after
 * sign-in and listing companies, which needs a signed-in Bridge. Both settings tests reuse
 * InitializerTests.SignInAsync, so they depend on its order of token responses.
 */
using System.Net;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.DependencyInjection;
using MiveNia.Exporter.Bridge.Protobuf;
using MiveNia.Exporter.Bridge.UserSettings.Models.Db;
using MiveNia.Exporter.Core;
using MiveNia.Exporter.Core.OAuth.Models;
using Xunit;
using OAuthService = MiveNia.Exporter.Bridge.OAuth.OAuthService;
using BridgeSettingsRpcService = MiveNia.Exporter.Bridge.UserSettings.BridgeSettingsRpcService;

namespace MiveNia.Exporter.Tests.Bridge;

public class RpcServiceTests
{
    [Fact]
    public async Task OAuthLogin_ExchangesTheCode_SavesBothTokens_AndRefreshesAuthentication()
    {
        using var h = new BridgeHarness();
        // The refresh that follows the sign-in is refused, so only the exchanged tokens are saved.
        h.Http.Respond = (_, form) => form.Contains("grant_type=authorization_code")
            ? FakeHttpHandler.Token("A1", "R1")
            : FakeHttpHandler.Json(HttpStatusCode.BadRequest, "{\"error\":\"invalid_grant\"}");
        using var scope = h.Scope();
        // OAuthService here is the server-side class named by the alias at the top of the file,
        // not the protobuf-generated type of the same name.
        var service = ActivatorUtilities.CreateInstance<OAuthService>(scope.ServiceProvider);

        var response = await service.ProcessBusinessCentralOAuthLogin(new ProcessBusinessCentralOAuthLoginRequest
        {
            AuthCode = "code-1", RedirectUrl = "https://localhost/bridge/oauth", CodeVerifier = "verifier-1",
        }, new TestCallContext());

        Assert.True(response.Successful);
        var forms = h.Http.BodiesTo(BridgeHarness.TokenUrl).ToList();
        // Two form posts are expected: first the code exchange with the code and PKCE verifier,
        // then a refresh using the refresh token just obtained.
        Assert.Equal(2, forms.Count);
        Assert.Contains("code=code-1", forms[0]);
        Assert.Contains("code_verifier=verifier-1", forms[0]);
        Assert.Contains("refresh_token=R1", forms[1]);

        // Because the refresh is refused, only A1 and R1 are saved, access before refresh, and
        // both are tagged with the bridge integration.
        var saved = h.Db.Table<OAuthToken>().Saved;
        Assert.Equal(new[] { (OAuthTokenType.Access, "A1"), (OAuthTokenType.Refresh, "R1") },
            saved.Select(t => (t.TokenType, t.Token)));
        Assert.All(saved, t => Assert.Equal("bridge", t.Integration));
        // The access token expiry is stored as about one hour from now.
        Assert.InRange(saved[0].ExpirationTime.Value - DateTimeOffset.UtcNow, TimeSpan.FromMinutes(59), TimeSpan.FromHours(1));
    }

    [Fact]
    public async Task SaveBridgeSettings_OnTenantChange_RevokesAndStopsJobs_ClearsCompany_SavesAndInitializes()
    {
        using var h = new BridgeHarness();
        // Starts signed in with jobs scheduled, then makes every later token request fail with
        // invalid_grant, so the re-initialization after the save cannot sign in again.
        await InitializerTests.SignInAsync(h);
        h.Http.Respond = (_, _) => FakeHttpHandler.Json(HttpStatusCode.BadRequest, "{\"error\":\"invalid_grant\"}");
        using var scope = h.Scope();
        var service = ActivatorUtilities.CreateInstance<BridgeSettingsRpcService>(scope.ServiceProvider);

        // The edit starts from the settings the service itself returns.
        var current = (await service.GetBridgeSettings(new GetBridgeSettingsRequest(), new TestCallContext())).Settings;
        current.TenantId = "tenant-2";
        current.StartDate = Timestamp.FromDateTime(new DateTime(2024, 2, 1, 0, 0, 0, DateTimeKind.Utc));
        var response = await service.SaveBridgeSettings(new SaveBridgeSettingsRequest { Settings = current }, new TestCallContext());

        var saved = Assert.Single(h.Db.Table<BridgeSettings>().Saved);
        // Changing the tenant clears CompanyId to empty but keeps the client id; the UTC midnight
        // sent comes back as the same plain DateTime.
        Assert.Equal(("tenant-2", "", "client-1", new DateTime(2024, 2, 1)), (saved.TenantId, saved.CompanyId, saved.ClientId, saved.StartDate));
        Assert.Equal("https", saved.Scheme);
        Assert.False(response.HasValidAccessToken);
        Assert.Equal(StatusCode.NotAuthenticated, h.Provider.GetRequiredService<MiveNia.Exporter.Bridge.IBridgeInitializer>().GetStatus(BridgeHarness.Company).StatusCode);
        // With the new tenant not signed in, the company's group holds no jobs at all, the refresh
        // job included.
        Assert.Empty(await InitializerTests.JobsAsync(h));
    }

    [Fact]
    public async Task GetBridgeSettings_ListsCompaniesOnlyOnceAuthenticated()
    {
        using var h = new BridgeHarness();
        using var scope = h.Scope();
        var service = ActivatorUtilities.CreateInstance<BridgeSettingsRpcService>(scope.ServiceProvider);

        // Before sign-in, settings come from the database alone, with no companies listed and no
        // HTTP request made.
        var before = await service.GetBridgeSettings(new GetBridgeSettingsRequest(), new TestCallContext());
        Assert.Equal(("tenant-1", "c0", new DateTime(2025, 1, 1)), (before.Settings.TenantId, before.Settings.CompanyId, before.Settings.StartDate.ToDateTime()));
        Assert.Empty(before.Companies);
        Assert.Empty(h.Http.Requests);

        await InitializerTests.SignInAsync(h);
        var id = Guid.NewGuid();
        // Companies come back as an OData value array; the request is expected to select only id,
        // name and displayName.
        h.Http.Respond = (_, _) => FakeHttpHandler.Json(HttpStatusCode.OK, $"{{\"value\":[{{\"id\":\"{id}\",\"name\":\"CRONUS\",\"displayName\":\"Cronus Ltd\"}}]}}");
        var after = await service.GetBridgeSettings(new GetBridgeSettingsRequest(), new TestCallContext());

        var company = Assert.Single(after.Companies);
        Assert.Equal((id.ToString(), "CRONUS", "Cronus Ltd"), (company.Id, company.Name, company.DisplayName));
        // The URI is unescaped before comparing, so percent-encoding of $select or the commas does
        // not affect the match.
        Assert.Equal(BridgeHarness.ApiRoot + "companies?$select=id,name,displayName", Uri.UnescapeDataString(h.Http.Requests.Last().Request.RequestUri!.AbsoluteUri));
        Assert.Empty(after.Warnings);
    }
}
