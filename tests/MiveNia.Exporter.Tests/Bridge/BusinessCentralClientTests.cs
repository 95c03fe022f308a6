/*
 * Drives the Business Central client through the harness and checks the HTTP it sends and how it
 * reads replies. Each test sets the fake handler's responder, resolves the client from a
 * company-bound scope, calls one operation, then inspects the single recorded request and the
 * returned result. The batch tests parse the OData $batch body to check method, relative URL,
 * If-Match header and body of each item, and feed back answers out of order or with errors to
 * check how results are matched and failures reported.
 */
using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.DependencyInjection;
using MiveNia.Exporter.Bridge.Clients;
using MiveNia.Exporter.Bridge.Models;
using MiveNia.Exporter.Bridge.Models.Attributes;
using MiveNia.Exporter.Core.OAuth.Models;
using Xunit;

namespace MiveNia.Exporter.Tests.Bridge;

public class BusinessCentralClientTests
{
    [Fact]
    public async Task BatchUpsert_PostsNewAndPatchesMapped_MatchesAnswersByIdAndReportsFailures()
    {
        using var h = new BridgeHarness();
        // A stored access token lets the client authenticate without calling the token endpoint,
        // so the batch is the only request.
        h.StoreToken(OAuthTokenType.Access, "A1");
        var mappedId = Guid.NewGuid();
        var createdId = Guid.NewGuid();
        // Answers come back in another order than sent; the second item fails.
        h.Http.Respond = (_, _) => FakeHttpHandler.Json(HttpStatusCode.OK,
            "{\"responses\":[" +
            "{\"id\":\"C2\",\"status\":400,\"body\":{\"error\":{\"code\":\"BadRequest\",\"message\":\"Name is too long\"}}}," +
            $"{{\"id\":\"C1\",\"status\":201,\"body\":{{\"no\":\"C1\",\"systemId\":\"{createdId}\"}}}}]}}");

        using var scope = h.Scope();
        var client = scope.ServiceProvider.GetRequiredService<IBusinessCentralClient>();
        var result = await client.BatchUpsertAsync(new List<Customer>
        {
            new() { Customer_Num = "C1", Customer_Name = "New" },
            new() { Customer_Num = "C2", Customer_Name = "Known", Business_Central_Id = mappedId },
        });

        // Both customers go out in one $batch POST.
        var (request, body) = Assert.Single(h.Http.Requests);
        Assert.Equal(HttpMethod.Post, request.Method);
        Assert.Equal(BridgeHarness.ApiRoot + "$batch", request.RequestUri!.AbsoluteUri);
        Assert.Equal("application/json; IEEE754Compatible=true", request.Content!.Headers.ContentType!.ToString());
        Assert.Equal("A1", request.Headers.Authorization!.Parameter);

        var sent = JsonDocument.Parse(body).RootElement.GetProperty("requests");
        Assert.Equal("POST", sent[0].GetProperty("method").GetString());
        Assert.Equal("companies(c0)/customers", sent[0].GetProperty("url").GetString());
        // A new customer is POSTed without If-Match or systemId, because it has no Business
        // Central id yet.
        Assert.False(sent[0].GetProperty("headers").TryGetProperty("If-Match", out _));
        Assert.False(sent[0].GetProperty("body").TryGetProperty("systemId", out _));
        // A customer with a mapped id is PATCHed by its key with If-Match "*", and its id goes in
        // the body as systemId.
        Assert.Equal("PATCH", sent[1].GetProperty("method").GetString());
        Assert.Equal("companies(c0)/customers('C2')", sent[1].GetProperty("url").GetString());
        Assert.Equal("*", sent[1].GetProperty("headers").GetProperty("If-Match").GetString());
        Assert.Equal(mappedId, sent[1].GetProperty("body").GetProperty("systemId").GetGuid());

        // A 200 batch counts as a success overall even when an item inside it fails; per-item
        // outcomes sit in Result.
        Assert.True(result.Succeeded);
        var failed = Assert.Single(result.Result, r => !r.Succeeded);
        Assert.Equal("Name is too long", failed.Message);
        Assert.Equal("C2", failed.Result.InternalId);
        var created = Assert.Single(result.Result, r => r.Succeeded);
        Assert.Equal("C1", created.Result.InternalId);
        // The systemId from the 201 body is copied onto the created customer.
        Assert.Equal(createdId, created.Result.Business_Central_Id);
    }

    [Fact]
    public async Task BatchPostTransaction_CallsProcessOnEachDocumentByBusinessCentralKeys()
    {
        using var h = new BridgeHarness();
        // The answer id joins document number and type with "|", which is how the client pairs it
        // with the document.
        h.Http.Respond = (_, _) => FakeHttpHandler.Json(HttpStatusCode.OK, "{\"responses\":[{\"id\":\"INV'1|Invoice\",\"status\":204}]}");
        var document = new SalesDocument { Sales_Doc_Num = "INV'1", Sales_Doc_Type = "Invoice", Business_Central_Id = Guid.NewGuid() };

        using var scope = h.Scope();
        var result = await scope.ServiceProvider.GetRequiredService<IBusinessCentralClient>()
            .BatchPostTransactionAsync(new List<SalesDocument> { document });

        var sent = JsonDocument.Parse(Assert.Single(h.Http.Requests).Body).RootElement.GetProperty("requests")[0];
        Assert.Equal("POST", sent.GetProperty("method").GetString());
        // The single quote in the number is doubled inside the OData key literal; the URL is
        // unescaped first because it may be sent percent-encoded.
        Assert.Equal("companies(c0)/salesDocuments('Invoice','INV''1')/Microsoft.NAV.process", Uri.UnescapeDataString(sent.GetProperty("url").GetString()));
        Assert.False(sent.TryGetProperty("body", out _));
        Assert.Same(document, Assert.Single(result.Result).Result);
    }

    [Fact]
    public async Task BatchUpsert_WhenBusinessCentralRefusesTheBatch_FailsWithItsMessage()
    {
        using var h = new BridgeHarness();
        // A 401 on the batch itself, with an OData error body.
        h.Http.Respond = (_, _) => FakeHttpHandler.Json(HttpStatusCode.Unauthorized, "{\"error\":{\"code\":\"Authentication_InvalidCredentials\",\"message\":\"The credentials are not valid.\"}}");

        using var scope = h.Scope();
        var result = await scope.ServiceProvider.GetRequiredService<IBusinessCentralClient>()
            .BatchUpsertAsync(new List<Customer> { new() { Customer_Num = "C1" } });

        Assert.False(result.Succeeded);
        // The whole call fails with the message taken from the error body.
        Assert.Equal("The credentials are not valid.", result.Message);
    }

    [Fact]
    public async Task Create_WithNoMediaSet_SucceedsAndSendsOnlyTheRecord()
    {
        using var h = new BridgeHarness();
        h.StoreToken(OAuthTokenType.Access, "A1");
        // The create answer is a 201 with the new record's number and systemId.
        h.Http.Respond = (_, _) => FakeHttpHandler.Json(HttpStatusCode.Created, $"{{\"no\":\"C1\",\"systemId\":\"{Guid.NewGuid()}\"}}");

        using var scope = h.Scope();
        var result = await scope.ServiceProvider.GetRequiredService<IBusinessCentralClient>()
            .CreateAsync(new CustomerWithPicture { Customer_Num = "C1" });

        Assert.True(result.Succeeded);
        // With no picture set, only the record is posted and no media request follows.
        Assert.Equal(BridgeHarness.ApiRoot + "companies(c0)/customers", Assert.Single(h.Http.Requests).Request.RequestUri!.AbsoluteUri);
    }

    /// <summary>A customer whose picture goes to its own media endpoint after the record.</summary>
    [BCEndpoint("customers", true)]
    public class CustomerWithPicture : Customer
    {
        /// <summary>
        /// JsonIgnore keeps the picture out of the record's JSON body.
        /// </summary>
        [JsonIgnore]
        [BCMediaEndpoint("picture")]
        public string Picture { get; set; }
    }
}
