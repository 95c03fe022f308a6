/*
 * Named SQL Server error numbers for matching exceptions by code, such as a timeout, a failed
 * connection, or a busy or unavailable database.
 */
namespace MiveNia.Exporter.Core.Sql;

public static class SqlErrorCodes
{
    public const int Timeout = -2;
    public const int CannotConnect = 10060;
    public const int ErrorPleaseTryAgain = 40197;
    public const int CurrentlyBusy = 40501;
    public const int DatabaseNotCurrentlyAvailable = 40613;
    public const int NotEnoughResources = 49918;
    public const int TooManyCreateOrUpdateOperations = 49919;
    public const int TooManyOperations = 49920;
}
