/*
 * Declares how to create a bridge context for a named company.
 */
namespace MiveNia.Exporter.Bridge
{
    public interface IBridgeContextFactory
    {
        IBridgeContext Create(string companyName);
    }
}
