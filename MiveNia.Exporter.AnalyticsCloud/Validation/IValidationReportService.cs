using MiveNia.Exporter.AnalyticsCloud.Validation.Models;

namespace MiveNia.Exporter.AnalyticsCloud.Validation;

/// <summary>
/// Validation reports over a company's workflow event tables and GP sales documents.
/// </summary>
public interface IValidationReportService
{
    Task<IEnumerable<DocumentTypeReport>> GetDocumentTypeReports(string companyName);

    Task<IEnumerable<MissingTransitionReport>> FindMissingTransitions(string companyName);

    Task<DocumentTroubleShootingReport> GetDocumentTroubleShootingReport(string companyName, string documentNum);
}
