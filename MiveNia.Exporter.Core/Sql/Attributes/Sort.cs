/*
 * Sort direction values, ascending as 0 and descending as 1.
 */
namespace MiveNia.Exporter.Core.Sql.Attributes;

public enum Sort
{
    Asc = 0,
    Desc = 1
}
