/*
 * Tests of the company-selection store, the authentication state, the integration redirect and the
 * error-log and job grids, run through a shared WebContext whose fake company, error-log and job
 * clients record every request they get. Each test fills the fake company list, then dispatches
 * ListCompaniesAction or renders a component, waits for the selection state, and checks the
 * rendered markup or the recorded requests. Steps that go through the fake clients are awaited
 * with WaitForAssertion or WebContext.Until, while selecting a company is checked at once.
 */
using Bunit;
using Xunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using MiveNia.Exporter.Web.Core.Auth.Components;
using Microsoft.Extensions.DependencyInjection;
using MiveNia.Exporter.Protobuf;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Components;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
using MiveNia.Exporter.Web.Core.Features.ErrorLogs.Components;
using MiveNia.Exporter.Web.Core.Features.Jobs.Components;
using MudBlazor;
using NewCompany = MiveNia.Exporter.Web.Core.Features.CompanySelection.Models.NewCompany;
using RemoveCompany = MiveNia.Exporter.Web.Core.Features.CompanySelection.Models.RemoveCompany;

namespace MiveNia.Exporter.Tests.Web;

public class WebCoreTests
{
    [Fact]
    public async Task CompanyListReachesSelector()
    {
        await using var ctx = new WebContext();
        // Beta is added before Acme, so the initial "B" shows that the first company in list order
        // is selected, even though the modal sorts the names.
        ctx.Companies.Companies.AddRange(new[] { WebContext.Company("Beta"), WebContext.Company("Acme") });

        var cut = ctx.Render<CompanySelector>();

        // The first listed company becomes the selection; the switch modal lists all by name.
        cut.WaitForAssertion(() => Assert.Equal("B", cut.Find(".company-selection-button span").TextContent));
        cut.Find(".company-menu-button-container").Click();
        cut.Find(".switch-company-button").Click();
        Assert.Equal(new[] { "Acme", "Beta" }, cut.FindAll(".switch-company-card span").Select(z => z.TextContent));
        // The first card is Acme after sorting, so clicking it switches the button's initial from
        // B to A.
        cut.FindAll(".switch-company-card")[0].Click();
        cut.WaitForAssertion(() => Assert.Equal("A", cut.Find(".company-selection-button span").TextContent));
    }

    [Fact]
    public async Task AddDialogOpensWithoutCompaniesAndTestsTheConnection()
    {
        await using var ctx = new WebContext();
        // With no companies added, the selector opens the create form by itself, and the fake
        // connection fails with a message that the state should pick up.
        ctx.Companies.Connection = new TestConnectionResponse { Connected = false, ErrorMessage = "server not found" };

        var cut = ctx.Render<CompanySelector>();

        cut.WaitForAssertion(() => cut.Find(".create-company"));
        // The company name, which a connection test does not need, is never typed in.
        var inputs = cut.FindAll("input");
        // Input 0, the company name, is skipped, so inputs 1 and 2 fill the server and the
        // database, which the request check below depends on.
        inputs[1].Change("sql.example");
        inputs[2].Change("GP");
        // Checking the box turns on Windows authentication, which the sent request must carry.
        cut.Find("input[type=checkbox]").Change(true);
        cut.FindAll("button").Single(z => z.TextContent.Contains("Test Connection")).Click();

        WebContext.Until(() => ctx.Selection.Message == "server not found");
        // Only one request may reach the company client, the connection test, and it carries an
        // empty company name.
        var request = Assert.IsType<TestConnectionRequest>(Assert.Single(ctx.Companies.Requests));
        Assert.True(request.Company.UseWindowsAuth);
        Assert.Equal(("", "sql.example"), (request.Company.CompanyName, request.Company.SqlServer));
    }

    [Fact]
    public async Task SelectCreateAndRemoveUpdateTheState()
    {
        await using var ctx = new WebContext();
        ctx.Companies.Companies.AddRange(new[] { WebContext.Company("Acme"), WebContext.Company("Beta") });

        // Listing loads the companies and selects the first one, Acme.
        ctx.Dispatcher.Dispatch(new ListCompaniesAction());
        WebContext.Until(() => ctx.Selection.Initialized && ctx.Selection.SelectedCompanyName == "Acme");

        ctx.Dispatcher.Dispatch(new SelectCompanyAction("Beta"));
        // This is asserted without waiting, because a selection is expected to update the state at
        // once.
        Assert.Equal("Beta", ctx.Selection.SelectedCompany.Name);

        ctx.Dispatcher.Dispatch(new CreateCompanyAction(new NewCompany { CompanyName = "Core", SqlServer = "sql", Database = "GP", UseWindowsAuth = true }));
        // Creating a company adds it to the end of the list and selects it.
        WebContext.Until(() => ctx.Selection.SelectedCompanyName == "Core");
        Assert.Equal(new[] { "Acme", "Beta", "Core" }, ctx.Selection.Items.Select(z => z.Name));

        ctx.Dispatcher.Dispatch(new RemoveCompanyAction(new RemoveCompany { CompanyName = "Core", DeleteExporterData = true }));
        // Removing the selected Core moves the selection back to Acme, and the DeleteExporterData
        // flag must reach the remove request.
        WebContext.Until(() => ctx.Selection.SelectedCompanyName == "Acme");
        Assert.Equal(new[] { "Acme", "Beta" }, ctx.Selection.Items.Select(z => z.Name));
        Assert.True(ctx.Companies.Requests.OfType<RemoveCompanyRequest>().Single().DeleteExporterData);
    }

    [Fact]
    public async Task AuthenticationStateHasOneClaimPerLicensedIntegration()
    {
        await using var ctx = new WebContext();
        // Of Acme's three integrations, bridge (Ok) and other (MigrationError) become claims, and
        // the Unlicensed analytics-cloud is left out.
        ctx.Companies.Companies.Add(WebContext.Company("Acme",
            ("bridge", StatusCode.Ok), ("analytics-cloud", StatusCode.Unlicensed), ("other", StatusCode.MigrationError)));
        ctx.Companies.Companies.Add(WebContext.Company("Beta", ("bridge", StatusCode.Unlicensed)));
        var provider = ctx.Services.GetRequiredService<AuthenticationStateProvider>();

        ctx.Dispatcher.Dispatch(new ListCompaniesAction());
        WebContext.Until(() => ctx.Selection.SelectedCompanyName == "Acme");

        var user = (await provider.GetAuthenticationStateAsync()).User;
        Assert.True(user.Identity.IsAuthenticated);
        Assert.Equal(new[] { "bridge", "other" }, user.FindAll("authorized_integration").Select(z => z.Value));

        ctx.Dispatcher.Dispatch(new SelectCompanyAction("Beta"));
        // Beta's only integration is unlicensed, so after the switch the user has no claims at
        // all.
        Assert.Empty((await provider.GetAuthenticationStateAsync()).User.Claims);
    }

    /// <summary>
    /// With both integrations Ok, a page under bridge is kept, but an empty path ends at
    /// analytics-cloud even though bridge was added first.
    /// </summary>
    [Theory]
    [InlineData("bridge/settings", "http://localhost/bridge/settings")]
    [InlineData("", "http://localhost/analytics-cloud")]
    public void RedirectKeepsAnAuthorizedPageAndOtherwiseOpensTheFirstAuthorizedIntegration(string path, string expected)
    {
        using var ctx = new WebContext();
        ctx.Companies.Companies.Add(WebContext.Company("Acme", ("bridge", StatusCode.Ok), ("analytics-cloud", StatusCode.Ok)));
        ctx.Dispatcher.Dispatch(new ListCompaniesAction());
        WebContext.Until(() => ctx.Selection.SelectedCompanyName == "Acme");
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        navigation.NavigateTo(path);

        ctx.Render<RedirectToIntegrationPage>();

        Assert.Equal(expected, navigation.Uri);
    }

    [Fact]
    public async Task ErrorLogGridPassesPagingAndSortToItsClient()
    {
        await using var ctx = new WebContext();
        ctx.Companies.Companies.Add(WebContext.Company("Acme"));
        ctx.Dispatcher.Dispatch(new ListCompaniesAction());
        WebContext.Until(() => ctx.Selection.SelectedCompanyName == "Acme");
        // The popover provider is rendered first so that the MudBlazor table's popovers have a
        // provider to attach to.
        ctx.Render<MudPopoverProvider>();

        var cut = ctx.Render<ErrorLogGrid>(p => p.Add(z => z.IntegrationId, "bridge"));

        // The first load asks for ten rows from StartIndex 1, sorted by Timestamp descending, for
        // the selected company.
        cut.WaitForAssertion(() => Assert.Equal(10, cut.FindAll("tbody tr").Count));
        var (first, company) = ctx.ErrorLogs.Requests.Last();
        Assert.Equal(("bridge", "Timestamp", false, 10, 1, "Acme"),
            (first.Integration, first.SortColumn, first.SortAscending, first.PageSize, first.StartIndex, company));

        // Clicking the first sort label changes the request to Description ascending.
        cut.FindAll(".mud-table-sort-label")[0].Click();
        cut.WaitForAssertion(() => Assert.Equal(("Description", true), (ctx.ErrorLogs.Requests.Last().request.SortColumn, ctx.ErrorLogs.Requests.Last().request.SortAscending)));

        var table = cut.FindComponent<MudTable<MiveNia.Exporter.Web.Core.Features.ErrorLogs.Models.ErrorLog>>();
        // With a page size of 10, the next page starts at 1 + 10 = 11, so StartIndex counts from
        // one.
        await cut.InvokeAsync(() => table.Instance.NavigateTo(Page.Next));
        cut.WaitForAssertion(() => Assert.Equal(11, ctx.ErrorLogs.Requests.Last().request.StartIndex));
    }

    [Fact]
    public async Task JobGridPausesAndResumesJobs()
    {
        await using var ctx = new WebContext();
        ctx.Companies.Companies.Add(WebContext.Company("Acme"));
        ctx.Dispatcher.Dispatch(new ListCompaniesAction());
        WebContext.Until(() => ctx.Selection.SelectedCompanyName == "Acme");

        var cut = ctx.Render<JobGrid>(p => p.Add(z => z.IntegrationId, "bridge"));

        // The fake job client returns two rows for the bridge integration.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tbody tr").Count));
        cut.FindAll("button").Single(z => z.TextContent == "Pause").Click();
        cut.FindAll("button").Single(z => z.TextContent == "Resume").Click();

        // Besides the single pause and resume, three more requests are made, and the last of them
        // is a list for bridge. Each request is sent under Acme.
        cut.WaitForAssertion(() => Assert.Equal(5, ctx.Jobs.Requests.Count));
        Assert.All(ctx.Jobs.Requests, z => Assert.Equal("Acme", z.company));
        var pause = ctx.Jobs.Requests.Select(z => z.request).OfType<PauseJobRequest>().Single();
        var resume = ctx.Jobs.Requests.Select(z => z.request).OfType<ResumeJobRequest>().Single();
        // The job group joins the company and the integration as "Acme:bridge", and the pause and
        // the resume act on different jobs.
        Assert.Equal(("sync", "Acme:bridge", "ping"), (pause.Name, pause.Group, resume.Name));
        Assert.Equal("bridge", ctx.Jobs.Requests.Select(z => z.request).OfType<ListJobsRequest>().Last().IntegrationId);
    }
}
