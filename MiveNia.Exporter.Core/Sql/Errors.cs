/*
 * Holds shared error text for a connection string whose protocol is unknown.
 */
namespace MiveNia.Exporter.Core.Sql;

public static class Errors
{
    public const string FailedToDetermineConnectionStringProtocol = "Failed to determine a connection string's protocol.";
}
