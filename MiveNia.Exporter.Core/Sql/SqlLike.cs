/*
 * Choices for LIKE matching, with NotSet as the zero default.
 */
namespace MiveNia.Exporter.Core.Sql;

public enum SqlLike
{
    NotSet = 0,
    Start = 1,
    End = 2,
    Full = 3
}
