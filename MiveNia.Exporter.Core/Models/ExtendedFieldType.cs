/*
 * Type codes for extended fields, stored as 1 for string and 2 for float.
 */
using FluentMigrator;

namespace MiveNia.Exporter.Core.Models
{
    public enum ExtendedFieldType
    {
        STRING = 1,
        FLOAT = 2
    }
}
