/*
 * Answers whether a company is licensed for an integration, refreshes license state and looks up a
 * company's database version strings.
 */
namespace MiveNia.Exporter.Core.Licensing
{
    public interface ILicenseManager
    {
        Task<bool> IsLicensedAsync(string companyName, string integrationId, CancellationToken cancellationToken = default);
        void Refresh(string companyName = null);
        Task<string> GetGpVersion(string companyName, CancellationToken cancellationToken = default);
        Task<string> GetSqlServerVersion(string companyName, CancellationToken cancellationToken = default);
    }
}
