/*
 * Builds the company context for a given company name.
 */
namespace MiveNia.Exporter.Core.Company
{
    public interface ICompanyContextFactory
    {
        ICompanyContext Create(string companyName);
    }
}
