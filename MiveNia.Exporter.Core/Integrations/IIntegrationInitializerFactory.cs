/*
 * Returns the integration initializer matching an integration id.
 */
namespace MiveNia.Exporter.Core.Integrations
{
    public interface IIntegrationInitializerFactory
    {
        IIntegrationInitializer Create(string integrationId);
    }
}
