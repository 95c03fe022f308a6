/*
 * Immutable records for listing, selecting, creating and removing companies; the success records
 * carry the created company, or the removed company's name plus an error message.
 */
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Models;

namespace MiveNia.Exporter.Web.Core.Features.CompanySelection.Store
{
    public record ListCompaniesAction();

    public record SelectCompanyAction(string CompanyName);

    public record CreateCompanyAction(NewCompany Company);
    public record CreateCompanySuccessAction(Company company);

    public record RemoveCompanyAction(RemoveCompany Company);
    public record RemoveCompanySuccessAction(string CompanyName, string ErrorMessage);
}
