/*
 * Writes company connection strings into the JSON settings and removes a company's entry from
 * them.
 */
namespace MiveNia.Exporter.Core.Configuration.Json
{
    public interface IAppSettingsJsonWriterService
    {
        Task SaveConnectionStringAsync(string companyName, string connectionString, CancellationToken cancellationToken = default);
        Task RemoveCompanyAsync(string companyName, CancellationToken cancellationToken = default);
    }
}
