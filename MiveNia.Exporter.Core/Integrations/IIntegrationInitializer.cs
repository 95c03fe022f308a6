/*
 * Per-integration lifecycle for one company: identity for display, licensing, authentication
 * refresh and revocation, reset with optional data deletion, and health check data.
 */
namespace MiveNia.Exporter.Core.Integrations
{
    public interface IIntegrationInitializer : IInitializer
    {
        string Id { get; }
        string DisplayName { get; }
        Task RefreshLicenseAsync(string companyName, CancellationToken cancellationToken = default);
        Task RevokeAuthenticationAsync(string companyName, CancellationToken cancellationToken = default);
        Task RefreshAuthenticationAsync(string companyName, CancellationToken cancellationToken = default);
        Task ResetAsync(string companyName, bool deleteData = false, CancellationToken cancellationToken = default);
        Task<Dictionary<string, object>> GetHealthCheckData(string companyName);
    }
}
