/*
 * Marker interfaces for models identified by a Guid or a long id.
 */
namespace MiveNia.Exporter.Core.Models
{
    public interface IGuidId
    {
        Guid Id { get; set; }
    }
    public interface ILongId
    {
        long Id { get; set; }
    }
}
