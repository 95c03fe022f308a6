/*
 * Sets up the context for the company with the given identifier.
 */
namespace MiveNia.Exporter.Core.Company
{
    public interface ICompanyContextInitializer
    {
        void Initialize(string companyIdentifier);
    }
}
