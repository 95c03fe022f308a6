/*
 * Adds integration-specific options of type TOpt to the company context.
 */
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.Configuration;

namespace MiveNia.Exporter.Core.Integrations
{
    public interface IIntegrationContext<TOpt> : ICompanyContext
    {
        TOpt IntegrationOptions { get; }
    }
}
