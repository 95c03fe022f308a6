/*
 * Drives AnalyticsCloudInitializer through OpenInitializer, with a StubHandler standing in for the
 * Analytics Cloud API. The authentication probe is expected to post an empty event batch, send the
 * token in the Authorization header, and map the reply's status and "detail" into a StatusCode and
 * a message. A missing token or company id must fail before any HTTP call, and a thrown connection
 * error must surface as the message. The health-data test feeds validation report rows through
 * FakeDapper and checks that no query runs until the company's status is Ok.
 */
using System.Net;
using System.Text.Json;
using MiveNia.Exporter.AnalyticsCloud.Validation;
using MiveNia.Exporter.AnalyticsCloud.Validation.Models;
using MiveNia.Exporter.Core;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace MiveNia.Exporter.Tests.AnalyticsCloud;

public class InitializerTests
{
    /// <summary>
    /// 200 maps to Ok with no message, 401 and 400 map to NotAuthenticated, and 403 maps to
    /// Unauthorized. The message is the reply's "detail" value.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.OK, "{}", StatusCode.Ok, null)]
    [InlineData(HttpStatusCode.Unauthorized, "{\"detail\":\"bad token\"}", StatusCode.NotAuthenticated, "bad token")]
    [InlineData(HttpStatusCode.Forbidden, "{\"detail\":\"no access\"}", StatusCode.Unauthorized, "no access")]
    [InlineData(HttpStatusCode.BadRequest, "{\"detail\":\"unknown company\"}", StatusCode.NotAuthenticated, "unknown company")]
    public async Task Probe_posts_an_empty_batch_and_maps_the_reply(HttpStatusCode reply, string body, StatusCode expected, string message)
    {
        var options = AC.Monitor(AC.Options());
        var handler = new StubHandler((_, _) => StubHandler.Reply(reply, body));

        var result = await new OpenInitializer(options, AC.Ingress(handler, options)).Probe(AC.Company);

        Assert.Equal((expected, message), (result.Result, result.Message));
        // Exactly one request, and its body "[]" is an empty batch, so the probe checks the
        // credentials without sending any events.
        var (request, sent) = Assert.Single(handler.Requests);
        Assert.Equal("https://ac.test/api/exporter/events/", request.RequestUri.ToString());
        Assert.Equal("[]", sent);
        // The header value is "Token " followed by the configured token.
        Assert.Equal("Token tok", request.Headers.GetValues("Authorization").Single());
    }

    /// <summary>
    /// An empty token and a whitespace-only company id both count as missing.
    /// </summary>
    [Theory]
    [InlineData("", "co")]
    [InlineData("tok", " ")]
    public async Task Probe_without_token_or_company_id_fails_before_any_call(string token, string companyId)
    {
        var options = AC.Options();
        (options.Token, options.CompanyId) = (token, companyId);
        var monitor = AC.Monitor(options);
        var handler = StubHandler.Ok();

        var result = await new OpenInitializer(monitor, AC.Ingress(handler, monitor)).Probe(AC.Company);

        Assert.Equal(StatusCode.NotAuthenticated, result.Result);
        Assert.Equal("Token and Company Id are required.", result.Message);
        // The check happens before the ingress client sends anything.
        Assert.Empty(handler.Requests);
    }

    [Fact]
    public async Task Probe_connection_failure_reports_its_message()
    {
        var options = AC.Monitor(AC.Options());
        // The handler throws on every call; the exception's text becomes the result message.
        var handler = new StubHandler((_, _) => throw new HttpRequestException("No such host is known."));

        var result = await new OpenInitializer(options, AC.Ingress(handler, options)).Probe(AC.Company);

        Assert.False(result.Succeeded);
        Assert.Equal((StatusCode.NotAuthenticated, "No such host is known."), (result.Result, result.Message));
    }

    [Fact]
    public async Task Health_data_counts_missing_transitions_per_document_type_from_the_validation_report()
    {
        // One report row for Order, plus three missing transitions: two for Order and one for
        // Quote.
        var dapper = new FakeDapper
        {
            Rows = type => type == typeof(DocumentTypeReport)
                ? new[] { new DocumentTypeReport { DocumentType = "Order", ActualTotalOpen = 3, ExpectedTotalOpen = 4 } }
                : type == typeof(MissingTransitionReport)
                    ? new[] { "Order", "Order", "Quote" }.Select(t => new MissingTransitionReport { DocumentType = t, DocumentNum = "D1" })
                    : Array.Empty<object>(),
        };
        var reports = new ValidationReportService(NullLogger<ValidationReportService>.Instance, new FakeConnectionFactory(), dapper, AC.Reader(), AC.Companies());
        var options = AC.Monitor(AC.Options());
        var initializer = new OpenInitializer(options, AC.Ingress(StubHandler.Ok(), options), reports);

        // Before the company is Ok its tables may not exist: no query is run.
        Assert.Empty(await initializer.GetHealthCheckData(AC.Company));
        Assert.Empty(dapper.Queries);

        // Once the status is Ok, the report queries run.
        initializer.SetStatus(AC.Company, StatusCode.Ok);
        var data = await initializer.GetHealthCheckData(AC.Company);

        var docTypes = Assert.IsType<Dictionary<string, Dictionary<string, object>>>(data["Doc Types"]);
        // Report fields come back as JsonElement, while the missing-transition count is a plain
        // int.
        Assert.Equal(4, ((JsonElement)docTypes["Order"]["ExpectedTotalOpen"]).GetInt32());
        // Two Order rows in the missing-transition list give 2.
        Assert.Equal(2, docTypes["Order"]["TotalMissingTransitions"]);
        // A type with missing transitions but no report row still gets its count.
        Assert.Equal(1, docTypes["Quote"]["TotalMissingTransitions"]);
        // One query for the document type report and one for the missing transitions.
        Assert.Equal(2, dapper.Queries.Count);
    }
}
