/*
 * Protocol prefixes for SQL Server connection strings: TCP, named pipes and shared memory.
 */
namespace MiveNia.Exporter.Core.Sql;

public static class SqlServerProtocols
{
    public const string Tcp = "tcp";
    public const string NamedPipes = "np";
    public const string SharedMemory = "lpc";
}
