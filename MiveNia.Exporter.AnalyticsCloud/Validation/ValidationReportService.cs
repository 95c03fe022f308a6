/*
 * Runs validation queries against one company's database and returns the rows as typed records.
 * Each public method follows the same path: it looks up the company's connection string by name in
 * the current options, opens a connection, loads the SQL text from an embedded resource by file
 * name, and runs that text through the query wrapper. A connection lives for one call and is
 * disposed when the method ends. The troubleshooting report reuses one connection and one
 * parameter dictionary for three queries run in sequence.
 */
using System.Data.Common;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using MiveNia.Exporter.AnalyticsCloud.Validation.Models;
using MiveNia.Exporter.Core;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Utilities;

namespace MiveNia.Exporter.AnalyticsCloud.Validation;

public class ValidationReportService : IValidationReportService
{
    private readonly ILogger<ValidationReportService> _logger;
    private readonly IDbConnectionFactory _dbConnectionFactory;
    private readonly IDapperWrapper _dapperWrapper;
    private readonly IEmbeddedResourceReader _embeddedResourceReader;
    /// <summary>
    /// Read through CurrentValue on every call, so changed company settings apply to the next
    /// report without recreating the service.
    /// </summary>
    private readonly IOptionsMonitor<CompanyOptionsDictionary> _companies;

    public ValidationReportService(ILogger<ValidationReportService> logger,
        IDbConnectionFactory dbConnectionFactory, IDapperWrapper dapperWrapper,
        IEmbeddedResourceReader embeddedResourceReader,
        IOptionsMonitor<CompanyOptionsDictionary> companies)
    {
        _logger = logger;
        _dbConnectionFactory = dbConnectionFactory;
        _dapperWrapper = dapperWrapper;
        _embeddedResourceReader = embeddedResourceReader;
        _companies = companies;
    }

    public async Task<IEnumerable<DocumentTypeReport>> GetDocumentTypeReports(string companyName)
    {
        // The connection is disposed only after the awaited query completes, because the await
        // sits inside the using scope.
        using var conn = await _dbConnectionFactory.OpenConnectionAsync(_companies.CurrentValue[companyName].ConnectionString).ConfigureAwait(false);
        var sql = await _embeddedResourceReader.GetEmbeddedResourceAsync("DocumentTypeReport.sql").ConfigureAwait(false);
        return await _dapperWrapper.QueryAsync<DocumentTypeReport>(conn, sql).ConfigureAwait(false);
    }

    public async Task<IEnumerable<MissingTransitionReport>> FindMissingTransitions(string companyName)
    {
        using var conn = await _dbConnectionFactory.OpenConnectionAsync(_companies.CurrentValue[companyName].ConnectionString).ConfigureAwait(false);
        var sql = await _embeddedResourceReader.GetEmbeddedResourceAsync("FindMissingTransitions.sql").ConfigureAwait(false);
        return await _dapperWrapper.QueryAsync<MissingTransitionReport>(conn, sql).ConfigureAwait(false);
    }

    public async Task<DocumentTroubleShootingReport> GetDocumentTroubleShootingReport(string companyName, string documentNum)
    {
        using var conn = await _dbConnectionFactory.OpenConnectionAsync(_companies.CurrentValue[companyName].ConnectionString).ConfigureAwait(false);
        var sql = await _embeddedResourceReader.GetEmbeddedResourceAsync("DocumentAudits.sql").ConfigureAwait(false);
        // This single dictionary is passed unchanged to all three queries below, so renaming the
        // key changes the parameter each of them receives.
        var parameters = new Dictionary<string, object>()
        {
            ["documentNum"] = documentNum,
        };
        var audits = await _dapperWrapper.QueryAsync<AuditLog>(conn, sql, parameters).ConfigureAwait(false);
        // "Document.sql" alone is also the end of other resources' names (e.g. SalesDocument.sql).
        sql = await _embeddedResourceReader.GetEmbeddedResourceAsync("Validation.Document.sql").ConfigureAwait(false);
        // Only one row is taken here, while the audit and event lists are filled by separate
        // queries, so those lists can still hold rows when this lookup finds nothing.
        var document = await _dapperWrapper.QueryFirstOrDefaultAsync<Document>(conn, sql, parameters).ConfigureAwait(false);
        sql = await _embeddedResourceReader.GetEmbeddedResourceAsync("DocumentEvents.sql").ConfigureAwait(false);
        var events = await _dapperWrapper.QueryAsync<EventAudit>(conn, sql, parameters).ConfigureAwait(false);
        // The ToList calls turn both sequences into concrete lists before the method returns and
        // the connection is disposed.
        return new DocumentTroubleShootingReport()
        {
            AuditLogs = audits.ToList(),
            Document = document,
            Events = events.ToList(),
        };
    }
}
