/*
 * Extends the entity map with an array of key values for Business Central.
 */
namespace MiveNia.Exporter.Bridge.Models;

public interface IBusinessCentralEntity : IBridgeEntityMap
{
    public object[] BCKeyValues { get; }
}
