/*
 * Two shipping states; Partial comes first, so it is the default value.
 */
namespace MiveNia.Exporter.Bridge.Models
{
    public enum ShipComplete
    {
        Partial,
        Complete
    }
}
