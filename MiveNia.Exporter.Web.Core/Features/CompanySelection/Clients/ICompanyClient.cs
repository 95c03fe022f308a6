/*
 * Abstracts the company operations behind models, tuples or nullable results; of these, only
 * listing accepts a cancellation token.
 */
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Models;

namespace MiveNia.Exporter.Web.Core.Features.CompanySelection.Clients;

public interface ICompanyClient
{
    Task<IEnumerable<Company>> ListCompaniesAsync(CancellationToken cancellationToken = default);
    Task<Company?> CreateCompanyAsync(NewCompany company);
    Task<(string companyName, string errorMessage)> RemoveCompanyAsync(RemoveCompany company);
    Task<Company?> RefreshLicensesAsync(string companyName);
    Task<(bool connected, string errorMessage)> TestConnectionAsync(NewCompany company);
    Task<Company?> ReinitializeCompany(string companyName);
}
