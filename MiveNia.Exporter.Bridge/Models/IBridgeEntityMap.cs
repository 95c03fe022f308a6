/*
 * Read-only link between an internal id and a Business Central Guid, tagged with the entity kind.
 */
using System;

namespace MiveNia.Exporter.Bridge.Models
{
    public interface IBridgeEntityMap
    {
        Guid Business_Central_Id { get; }
        EntityType EntityType { get; }
        string InternalId { get; }
        string EntityTypeName { get; }
    }
}
