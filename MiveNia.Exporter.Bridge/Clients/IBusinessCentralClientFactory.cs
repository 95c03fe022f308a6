/*
 * Declares how to create a Business Central client for a named company.
 */
namespace MiveNia.Exporter.Bridge.Clients;

public interface IBusinessCentralClientFactory
{
    IBusinessCentralClient Create(string companyName);
}
