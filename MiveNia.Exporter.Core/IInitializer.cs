/*
 * Shared contract for initializing a component for one company and reading its current status.
 */
namespace MiveNia.Exporter.Core
{
    public interface IInitializer
    {
        Task<InitializationStatus> InitializeAsync(string companyName, CancellationToken cancellationToken = default);
        InitializationStatus GetStatus(string companyName);
    }
}
