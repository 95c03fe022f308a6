/*
 * Drives the Bridge exporters end to end against a BridgeHarness. Its fake HTTP handler answers
 * OData $batch requests, and its fake database records reads, bulk saves and error-log saves. Each
 * test seeds rows, gets an exporter from a scope or builds the export job, and runs it. It then
 * checks the filter the exporter read with, the batch bodies sent, the entity-map rows saved and
 * the errors logged. AnswerBatch builds the shared responder: ids it is given fail with status
 * 400, and every other item is echoed back with a fresh systemId, which the tests expect to come
 * back as a non-empty Business_Central_Id.
 */
using System.Net;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using MiveNia.Exporter.Bridge.Exporters;
using MiveNia.Exporter.Bridge.Models;
using MiveNia.Exporter.Bridge.Quartz;
using MiveNia.Exporter.Core.ErrorLogs.Models;
using Xunit;

namespace MiveNia.Exporter.Tests.Bridge;

public class ExporterTests
{
    /// <summary>
    /// Answers each $batch item by its id: ids in <paramref name="failing"/> fail, the others
    /// succeed and echo a body with a new systemId.
    /// </summary>
    private static Func<HttpRequestMessage, string, HttpResponseMessage> AnswerBatch(params string[] failing) => (_, body) =>
    {
        // Parses the incoming batch and turns each entry of its requests array into one answer
        // carrying the same id, so answers pair with requests one to one. An empty requests array
        // yields an empty responses array.
        var answers = JsonDocument.Parse(body).RootElement.GetProperty("requests").EnumerateArray().Select(r =>
        {
            var id = r.GetProperty("id").GetString();
            if (failing.Contains(id))
            {
                // A failing id gets status 400 and an error message that embeds the id. For
                // example, id INV2|Invoice gives the message "Refused INV2|Invoice", which the
                // first test expects as the logged description.
                return new { id, status = 400, body = (object)new { error = new { code = "x", message = "Refused " + id } } };
            }
            // Requests with no body, such as a process call, echo an empty object, so the systemId
            // below is added in every success case.
            var echo = r.TryGetProperty("body", out var sent)
                ? JsonSerializer.Deserialize<Dictionary<string, object>>(sent.GetRawText())
                : new Dictionary<string, object>();
            echo["systemId"] = Guid.NewGuid();
            return new { id, status = 200, body = (object)echo };
        });
        // The batch envelope itself is always 200; failures appear only in the per-item statuses.
        return FakeHttpHandler.Json(HttpStatusCode.OK, JsonSerializer.Serialize(new { responses = answers }));
    };

    /// <summary>
    /// Seeds two invoices and has the responder refuse INV2. Expects one read of unexported rows
    /// from the start date, then an upsert batch carrying each document with its lines. That is
    /// followed by a process batch for INV1 only, one map row for INV1 and one error log for INV2.
    /// </summary>
    [Fact]
    public async Task SalesDocumentExport_SendsUnexportedDocumentsWithLines_PostsThem_SavesMapAndLogsFailures()
    {
        using var h = new BridgeHarness();
        h.Http.Respond = AnswerBatch("INV2|Invoice");
        h.Db.Table<SalesDocument>().Rows.AddRange(new[]
        {
            new SalesDocument { Sales_Doc_Num = "INV1", Sales_Doc_Type = "Invoice" },
            new SalesDocument { Sales_Doc_Num = "INV2", Sales_Doc_Type = "Invoice" },
        });
        // Lines belong to their documents through Sales_Doc_Num plus Sales_Doc_Type; the upsert
        // bodies are later checked to carry WIDGET under INV1 and GADGET under INV2.
        h.Db.Table<SalesLineItem>().Rows.AddRange(new[]
        {
            new SalesLineItem { Sales_Doc_Num = "INV1", Sales_Doc_Type = "Invoice", Line_Num = 16384, Item_Number = "WIDGET" },
            new SalesLineItem { Sales_Doc_Num = "INV2", Sales_Doc_Type = "Invoice", Line_Num = 16384, Item_Number = "GADGET" },
        });

        using var scope = h.Scope();
        var exporter = scope.ServiceProvider.GetRequiredService<IBridgeExporter<SalesDocument>>();
        await exporter.ExportAsync();

        Assert.IsType<BridgeTransactionExporter<SalesDocument>>(exporter);
        // The read filter is compared as exact text, double space included, so any change in how
        // the where clause is built breaks this assertion.
        Assert.Equal("[Business_Central_Id] IS NULL  AND [Posting_Date] >= '2025-01-01 00:00:00.000'",
            Assert.Single(h.Db.Table<SalesDocument>().Reads).ToString());

        var batches = h.Http.BodiesTo(BridgeHarness.ApiRoot + "$batch").Select(b => JsonDocument.Parse(b).RootElement.GetProperty("requests")).ToList();
        // Exactly two batches are expected: the upsert of both documents, then the process of
        // those whose upsert succeeded.
        Assert.Equal(2, batches.Count);
        var upsert = batches[0];
        Assert.Equal("WIDGET", upsert[0].GetProperty("body").GetProperty("salesDocumentItemLines")[0].GetProperty("itemNumber").GetString());
        Assert.Equal("GADGET", upsert[1].GetProperty("body").GetProperty("salesDocumentItemLines")[0].GetProperty("itemNumber").GetString());
        var post = Assert.Single(batches[1].EnumerateArray());
        // The process URL addresses the document by its type and number key; INV2 is absent
        // because its upsert was refused.
        Assert.EndsWith("salesDocuments('Invoice','INV1')/Microsoft.NAV.process", post.GetProperty("url").GetString());

        var saved = Assert.Single(Assert.Single(h.Db.Table<SalesDocument>().BulkSaved));
        // InternalId is the number and type joined by '|', the same form the responder received as
        // the batch item id.
        Assert.Equal("INV1|Invoice", saved.InternalId);
        Assert.NotEqual(Guid.Empty, saved.Business_Central_Id);

        // The refused document goes to the error log, tagged with its entity type and the bridge
        // integration, and gets no map row.
        var error = Assert.Single(h.Db.Table<ErrorLog>().Saved);
        Assert.Equal(("Refused INV2|Invoice", "INV2|Invoice", "SalesDocument", "bridge"), (error.Description, error.InternalId, error.EntityType, error.Integration));
    }

    /// <summary>
    /// Customers go through the plain BridgeExporter, not the transaction one. The three cards go
    /// out in two requests with no process call, and every card is saved with a non-empty
    /// Business_Central_Id.
    /// </summary>
    [Fact]
    public async Task CustomerExport_UpsertsAllCardsInBatches_AndSavesTheirBusinessCentralIds()
    {
        using var h = new BridgeHarness();
        h.Http.Respond = AnswerBatch();
        h.Db.Table<Customer>().Rows.AddRange(new[] { "C1", "C2", "C3" }.Select(n => new Customer { Customer_Num = n }));

        using var scope = h.Scope();
        var exporter = scope.ServiceProvider.GetRequiredService<IBridgeExporter<Customer>>();
        await exporter.ExportAsync();

        Assert.IsType<BridgeExporter<Customer>>(exporter);
        Assert.Equal(2, h.Http.Requests.Count);
        Assert.DoesNotContain(h.Http.Requests, r => r.Body.Contains("Microsoft.NAV.process"));
        // BulkSaved holds one list per save call; flattening checks ids across all of them, in
        // order.
        var saved = h.Db.Table<Customer>().BulkSaved.SelectMany(b => b).ToList();
        Assert.Equal(new[] { "C1", "C2", "C3" }, saved.Select(c => c.InternalId));
        Assert.All(saved, c => Assert.NotEqual(Guid.Empty, c.Business_Central_Id));
    }

    /// <summary>
    /// The two-type job exports the first type fully before the second: the first request targets
    /// vendors and the next vendorAddresses, and the address map row gets id V1|REMIT.
    /// </summary>
    [Fact]
    public async Task VendorExportJob_ExportsVendorsThenTheirAddresses()
    {
        using var h = new BridgeHarness();
        h.Http.Respond = AnswerBatch();
        h.Db.Table<Vendor>().Rows.Add(new Vendor { Vendor_ID = "V1" });
        h.Db.Table<VendorAddress>().Rows.Add(new VendorAddress { Vendor_ID = "V1", Address_Code = "REMIT" });

        // Built in a company scope, as the job factory builds it.
        using var scope = h.Scope();
        // ActivatorUtilities fills the job's constructor from the scoped provider, and Execute is
        // called directly, with no scheduler running it.
        await ActivatorUtilities.CreateInstance<BridgeExportJob<Vendor, VendorAddress>>(scope.ServiceProvider).Execute();

        // Each request's first batch entry URL is relative to company c0, the company the harness
        // is set up with.
        Assert.Equal(new[] { "companies(c0)/vendors", "companies(c0)/vendorAddresses" },
            h.Http.Requests.Select(r => JsonDocument.Parse(r.Body).RootElement.GetProperty("requests")[0].GetProperty("url").GetString()));
        Assert.Equal("V1|REMIT", Assert.Single(Assert.Single(h.Db.Table<VendorAddress>().BulkSaved)).InternalId);
    }
}
